using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of a fighter class (or hero): its full-body art, locked until the headquarters reach the
/// class's level or the class is opened otherwise (its statue, a purchase), a "coming soon" mark and the button that unlocks the class by in-app purchase.
/// </summary>
public class GladiatorUnlockedUI : MonoBehaviour
{
	private const string UNLOCK_AT_LEVEL_KEY = "UNLOCK_AT_HQ_LEVEL";

	public Image fullBody;
	public GameObject lockedGroup;
	public Text unlockLevelText;
	public GameObject comingSoon;
	public UnlockNewClassByInAppButton unlockByInAppButton;

	public void Initialize(FighterTypeUnlockSO _unlockTable, FighterTypeUnlockSO.UnlockGroupSerializableContent _content)
	{
		gameObject.SetActive(true);

		if (fullBody != null)
		{
			fullBody.sprite = _content.sprite != null ? _content.sprite : _unlockTable.GetSpriteFullBody(_content);
		}

		bool locked = GameFSM.gameData.GetHqLevel() < _content.hqLevel && !_unlockTable.IsUnlockByInApp(_content.unlockGroup);
		SetLocked(locked, _content.hqLevel);
		SetComingSoon(_content.comingSoon);

		if (unlockByInAppButton != null)
		{
			unlockByInAppButton.Init(_unlockTable, _content);
		}
	}

	public void Initialize(HeroFigtherSO _hero)
	{
		gameObject.SetActive(true);

		if (fullBody != null)
		{
			fullBody.sprite = _hero.GetFullBodySprite();
		}

		SetLocked(false, 0);
		SetComingSoon(_hero.comingSoon);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	private void SetLocked(bool _locked, int _level)
	{
		if (lockedGroup != null)
		{
			lockedGroup.SetActive(_locked);
		}

		if (unlockLevelText != null && _locked)
		{
			unlockLevelText.text = RebornLocalization.Get(UNLOCK_AT_LEVEL_KEY, _level.ToString());
			unlockLevelText.ArabicFix();
		}
	}

	private void SetComingSoon(bool _comingSoon)
	{
		if (comingSoon != null)
		{
			comingSoon.SetActive(_comingSoon);
		}
	}
}
