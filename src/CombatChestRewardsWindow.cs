/*
 * Shows the chest rewards won in a match inside an embedded chest rewards window, and ends the
 * match when that window closes. Awake creates the embedded window once, hidden, under the anchor.
 * OnEnable and OnDisable attach and detach the claim button and close handlers as a pair. Open
 * slides the upper and lower panels in from outside the view. The rewards are only fetched and
 * displayed when the lower panel's tween starts. The claim button forwards to the embedded window,
 * and its close event calls Close, which exits combat with the match-ended reason.
 */
using UnityEngine;
using DG.Tweening;

public class CombatChestRewardsWindow : GFFWindow
{
    // =============================================================================================
    // Editor Exposed Vars
    // =============================================================================================  
    public RebornButton claimBtn; // Button used to claim chests
	public RectTransform rewardsWindowAnchor;
    public ChestRewardsWindow chestRewardsWindowPrefab;
    public RectTransform upperTr;
    public RectTransform lowerTr; 

    // --------------------------------------------------------------------
    // Variables
    // ---------------------------------------------------------------------
    private ChestRewardsWindow chestRewardsWindowInstance;

    // =============================================================================================
    // GFFWindow methods
    // =============================================================================================

    protected override void Awake()
    {  
		base.Awake();
        // The instance is created once per window lifetime and reused by every Open call; it
        // starts inactive until OpenAndShowAll is called on it.
        chestRewardsWindowInstance = Object.Instantiate(chestRewardsWindowPrefab);
        chestRewardsWindowInstance.transform.SetParent(rewardsWindowAnchor, false);
		chestRewardsWindowInstance.gameObject.SetActive(false);
        // Its own claim buttons are turned off, so claiming goes through this window's claimBtn
        // and OnClaimTouch instead.
        chestRewardsWindowInstance.showClaimButtons = false;
    }

    protected override void OnEnable() 
    {
		base.OnEnable();
        claimBtn.OnClickEvent += OnClaimTouch;
        chestRewardsWindowInstance.OnClose += HandleOnClose;
    }

	protected override void OnDisable() 
	{
        base.OnDisable();
		claimBtn.OnClickEvent -= OnClaimTouch;
        chestRewardsWindowInstance.OnClose -= HandleOnClose;
    }

    //==============================================================================================
    //  METHODS
    // =============================================================================================
    public void Open(MatchResult _result)
    {
        this.Open();
        // The resting positions are captured before the panels are offset, so the tweens below can
        // move each panel back to where the layout placed it.
        var upperPos = upperTr.localPosition;
        var lowerPos = lowerTr.localPosition;
        // The upper panel is pushed up and the lower panel pushed down by their own heights. For
        // example, a lower panel 300 units tall starts 300 units below its resting spot.
        upperTr.localPosition += new Vector3(0, upperTr.rect.height, 0);
        lowerTr.localPosition -= new Vector3(0, lowerTr.rect.height, 0);
        lowerTr.gameObject.SetActive(false);
        float duration = 0.5f;
        upperTr.DOLocalMove(upperPos, duration).SetEase(Ease.OutCubic);
        // OnStart runs when the lower tween begins, so the rewards are loaded and the lower panel
        // is shown only once it starts sliding back in.
        lowerTr.DOLocalMove(lowerPos, duration).SetEase(Ease.OutCubic).OnStart(() => {
            RewardsRegistry rewards = _result.GetLoadedRandomRewards();
            chestRewardsWindowInstance.OpenAndShowAll(rewards, this.GetType().ToString(), 0.4f, false);
            lowerTr.gameObject.SetActive(true);
        });
    }

    public override void Close(bool _withAnimation)
    {
        base.Close(_withAnimation);
        // Any close, including the one triggered by the embedded window, also exits combat with
        // the match-ended reason.
        CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
    }

    // =============================================================================================
    // On Click Events
    // =============================================================================================
    void OnClaimTouch(GameObject _source)
    {
        chestRewardsWindowInstance.TryToClaim();
    }

    void HandleOnClose()
    {
        // Closing without animation is requested here.
        Close(false);
    }
} // class CombatChestRewardsWindow
