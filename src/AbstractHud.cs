/*
 * Fills a player HUD with the user's name, XP bar, fame, prestige and division badge. Unless it is
 * marked as a spectator HUD, it subscribes Init to the scene-initialized event in Awake and
 * unsubscribes in OnDestroy. Start hides the object if Init has not run yet, and Init shows it
 * again. RefreshFame later rereads fame and division from the saved game.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractHud : MonoBehaviour
{
	public RadialXpBar xpBar;
	public bool isSpectatorHud;
	/// <summary>
	/// Set by Init and read by Start, so a HUD initialized before its first frame stays visible.
	/// </summary>
	private bool hasBeenInitialized;

	public Text userName;
	public Text fame;
	public Text prestige;
	public DivisionLogo divisionIcon;
	public LeagueEvent leagueEvent;
    public GameObject prestigeParent;

	protected virtual void Awake()
	{
		if(! isSpectatorHud)
		{
			GameFSM.SceneInitialized += Init;
		}
	}

	protected virtual void Start()
	{
		if(! hasBeenInitialized)
		{
			gameObject.SetActive(false);
		}
	}

	public virtual void Init(UserInfo _user)
	{
		gameObject.SetActive(true);

		var experienceModule = GameFSM.Instance.prefabs.cityExperienceModule;
		xpBar.Initialize(experienceModule, _user.GetXp());

		// The name label is only written when useFB is false; otherwise it keeps whatever it
		// already shows.
		if(!_user.useFB)
		{
			userName.text = _user.Username;
			userName.ArabicFix();
		}
		fame.text = _user.GetFame().ToString();

		if(PrestigeShouldBeEnabled(_user))
		{
			prestigeParent.gameObject.SetActive(true);
			prestige.text = _user.GetPrestige().ToString();
		}
		else
		{
			prestigeParent.gameObject.SetActive(false);
		}

		if(divisionIcon != null)
		{
			divisionIcon.Initialize(leagueEvent, _user.GetDivision());
		}

		hasBeenInitialized = true;
	}


    public void RefreshFame()
    {
        UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();

        int fameValue = userInfo.GetFame();
        fame.text = fameValue.ToString();

        divisionIcon.Initialize(leagueEvent, userInfo.GetDivision());
    }

	private bool PrestigeShouldBeEnabled(UserInfo _user)
	{
		return _user.GetPrestige() > 0;
	}

	protected virtual void OnDestroy()
	{
		if(! isSpectatorHud)
		{
			GameFSM.SceneInitialized -= Init;
		}
	}
}
