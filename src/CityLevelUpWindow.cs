/*
 * Plays the city level-up celebration. Open hides the floating HUD layers and builds one DOTween
 * sequence that brings in the medal and title, changes the shown level to the next one, then
 * punches and slides the medal before the chest helper loads a reward chest. A tap on the click
 * area opens that chest, and its opened event generates and tracks the rewards and shows them in a
 * child rewards window. Closing that window calls Close, which restores the HUD, canvases and
 * tweened elements, then raises OnLevelUpFinish.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class CityLevelUpWindow : GFFWindow 
{
	public CanvasGroup medalAndTitle;
	public CanvasGroup medal;
	public CanvasGroup title;
	public CanvasGroup touchToClaim;
	public Text levelText;
	public Image yellowRays;
	public AudioClip cityLevelUpJingle;
	public AudioClip punchClip;
	public RectTransform medalAnchor;
	public RectTransform rewardsWindowAnchor;
	public ChestRewardsWindow chestRewardsWindowPrefab;
	public GameObject glowParticle;
	public RewardsWindowLoadAndRenderChestHelper loadChesthelper;
	public RebornButton areaToClickAndOpenChest;

	[SerializeField]
	private List<Transform> m_objectsForFrontCanvas;
	public delegate void LevelUpFinish();
	public event LevelUpFinish OnLevelUpFinish;

	private ChestController chestRewardInstance;

	private ChestRewardsWindow chestRewardsWindowInstance;
	private int level;
	private Sequence mySequence;
	private Vector3 medalOriginalPos;
	private Vector3 titleOriginalPos;

    protected override void Awake()
    {
        base.Awake();
        gameObject.SetActive(false);
		closeIfBackgroundIsClicked = false;
		// chestRewardInstance is still null in Awake, so the rewards window is built here once.
		// OnEnable subscribes to it and needs it to exist.
		if(chestRewardInstance == null)
		{
			chestRewardsWindowInstance = Instantiate<ChestRewardsWindow>(chestRewardsWindowPrefab);
			chestRewardsWindowInstance.transform.SetParent(rewardsWindowAnchor, false);
			chestRewardsWindowInstance.gameObject.SetActive(false);
		}
		medalOriginalPos = medal.transform.localPosition;
		titleOriginalPos = title.transform.localPosition;
		glowParticle.gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
		chestRewardsWindowInstance.OnClose += HandleChestRewardsWindowClosed;
		areaToClickAndOpenChest.OnClickEvent += AreaToClickAndOpenChest_OnClickEvent;
	}

    protected override void OnDisable()
    {
        base.OnDisable();
		if(chestRewardsWindowInstance != null)
			chestRewardsWindowInstance.OnClose -= HandleChestRewardsWindowClosed;
		areaToClickAndOpenChest.OnClickEvent -= AreaToClickAndOpenChest_OnClickEvent;
	}

	public void Open (int _level)
	{
		CloseAll();
		CityHud.Instance.buildingSelectedButtons.Close();
		CityHud.Instance.obstacleSelectedButtons.Close();
		CityHud.Instance.GetHudLayerGroup (ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 0;
		CityHud.Instance.GetHudLayerGroup (ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 0;
		base.Open ();
		level = _level;
		// The click area stays hidden until the chest has loaded, so no tap reaches a missing
		// chest.
		areaToClickAndOpenChest.gameObject.SetActive(false);
		levelText.text = _level.ToString();
		SoundManager.Instance.Play2DSound(cityLevelUpJingle, SoundManager.SoundMangerAudiomixers.CITY);
		mySequence = DOTween.Sequence();
        // Infinite rotation is not in mySequence; Close kills it separately by its target.
        yellowRays.transform.DORotate(new Vector3(0, 0, 360), 20, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
		Ease inEase = Ease.OutCubic;
		float time = 0.8f;

        // From() animates from the given value back to the current one. The group fades in from 0,
        // and the medal and title shrink from scale 2, all over 0.8 s.
        var alphaTween = DOTween.To(() => {return medalAndTitle.alpha;}, x => medalAndTitle.alpha=x, 0, time).From();
		mySequence.Append(alphaTween);
		var medalScaleTween = medal.transform.DOScale(2f, time).From().SetEase(inEase);
		mySequence.Join(medalScaleTween);
		var titleScaleTween = title.transform.DOScale(2f, time).From().SetEase(inEase);
		mySequence.Join(titleScaleTween);
		time = 0.5f;
		// The number fades out over 0.5 s and is swapped for _level + 1 on completion, so it fades
		// back in showing the new level.
		var lblTween = DOTween.ToAlpha(() => {return levelText.color;}, x => levelText.color=x, 0, time).OnComplete(() => levelText.text = (_level + 1).ToString());
		mySequence.Append(lblTween);
		inEase = Ease.OutExpo;
		time = 0.2f;
		mySequence.Append(DOTween.ToAlpha(() => {return levelText.color;}, x => levelText.color=x, 1, time).SetEase(inEase));
		var tmpScale = levelText.transform;
		// The amount is 1.5 times the magnitude of the text's scale when this line runs, about 2.6
		// for a unit scale. With From and SetRelative the text starts that much larger and shrinks
		// back over 0.2 s.
		mySequence.Join(tmpScale.DOScale(tmpScale.localScale.magnitude * 1.5f, time).From().SetEase(inEase).SetRelative());
		time = 0.65f;
		inEase = Ease.OutElastic;
		var medalTween = DOTween.To(() => {return medal.transform.localScale;}, x => medal.transform.localScale=x, Vector3.one * 0.8f, time).SetEase(inEase);
		// Here the sequence lasts 0.8 + 0.5 + 0.2 = 1.5 s, so the punch callback and the medal's
		// elastic scale start at 1.4 s. That tween stretches the sequence to 2.05 s, so the ray
		// flash, which re-reads the duration, starts at 1.95 s, and its two 0.325 s yoyo loops end
		// at 2.6 s.
		mySequence.InsertCallback(mySequence.Duration(true) - 0.1f, ()=>{SoundManager.Instance.Play2DSound(punchClip, SoundManager.SoundMangerAudiomixers.HUD);
		glowParticle.gameObject.SetActive(true);});
		mySequence.Insert(mySequence.Duration(true)-0.1f,medalTween);
		var yellowAlphaTween = DOTween.ToAlpha(() => {return yellowRays.color;}, x => yellowRays.color=x, 1, time/2).SetLoops(2, LoopType.Yoyo);
		mySequence.Insert(mySequence.Duration(true)-0.1f, yellowAlphaTween);
		float slideDuration = 0.3f;
        var medalFinalSlideTween = medal.transform.DOMove(medalAnchor.transform.position, slideDuration);
		mySequence.Append(medalFinalSlideTween);
		var medalScaleDownTween = medal.transform.DOScale(0.5f, slideDuration);
		// insertToTime is the slide's start, 2.6 s, so the medal shrink and the title fade and
		// shrink run alongside the 0.3 s slide and end at 2.9 s.
		float insertToTime = mySequence.Duration(true) - medalFinalSlideTween.Duration(true);
		mySequence.Insert(insertToTime, medalScaleDownTween);
		var alphaTitleTween = DOTween.To(() => {return title.alpha;}, x => title.alpha=x, 0, slideDuration);
		mySequence.Insert(insertToTime, alphaTitleTween);
		var scaleTitleTween = title.transform.DOScale(0.3f, slideDuration);
		mySequence.Insert(insertToTime, scaleTitleTween);
		CityHud.Instance.SetObjectsToCanvasFront(m_objectsForFrontCanvas.ToArray());

		mySequence.AppendCallback(()=>{
			// A window closed before this point loads no chest. Otherwise the loaded chest, the
			// click area and the claim prompt appear, and the chest's opened event is watched.
			if(!IsOpened)
				return;
			loadChesthelper.Initialize
			(
				(_chest)=>
				{
					chestRewardInstance = _chest;
					areaToClickAndOpenChest.gameObject.SetActive(true);
					chestRewardInstance.gameObject.SetActive(true);
					touchToClaim.gameObject.SetActive(true);
					chestRewardInstance.OnChestOpened += HandleOnChestOpened;
				}
			);
		});
		time = 0.3f;
		var touchTween = DOTween.To(() => {return touchToClaim.alpha;}, x => touchToClaim.alpha=x, 0, time).From();
		var scaleTouchTween = touchToClaim.transform.DOScale(2f, time).From();
		mySequence.Append(touchTween);
		mySequence.Insert(mySequence.Duration(true) - touchTween.Duration(true), scaleTouchTween);
		mySequence.Play();
		levelText.transform.localScale = Vector3.one * 3.3f;
		}

	void HandleChestRewardsWindowClosed ()
	{
		// Close runs before OnLevelUpFinish, so listeners see the HUD and canvases already
		// restored.
		Close(false);
		if(OnLevelUpFinish != null)
			OnLevelUpFinish();
	}

	public override void Close (bool _withAnimation)
	{
		base.Close(_withAnimation);
		CityHud.Instance.ReturnObjectsToOriginalCanvas(m_objectsForFrontCanvas.ToArray());
		ResetTweenedElements();
		if(chestRewardInstance != null)
			Destroy(chestRewardInstance.gameObject);
		chestRewardInstance = null;
		CityHud.Instance.GetHudLayerGroup (ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 1;
		CityHud.Instance.GetHudLayerGroup (ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 1;
		loadChesthelper.Close();
		// The reset runs before the kill. Killing without completing leaves the values as they
		// are, so the reset values stay.
		mySequence.Kill(false);
		yellowRays.transform.DOKill();
    }

    private void ResetTweenedElements()
    {
        medal.transform.localScale = Vector3.one;
        title.transform.localScale = Vector3.one;
        medal.transform.localPosition = medalOriginalPos;
        title.transform.localPosition = titleOriginalPos;
		glowParticle.gameObject.SetActive(false);
		title.alpha = 1;
	}

	private void AreaToClickAndOpenChest_OnClickEvent(GameObject _source)
	{
		// Only a chest that is ready and not yet open is opened, and the area then hides so it
		// opens once.
		if(chestRewardInstance.ReadyToBeOpened && !chestRewardInstance.IsAlreadyOpen)
		{
			chestRewardInstance.Open();
			areaToClickAndOpenChest.gameObject.SetActive(false);
		}
	}

	void HandleOnChestOpened (ChestController _chest)
	{
		chestRewardInstance.OnChestOpened -= HandleOnChestOpened;
		touchToClaim.gameObject.SetActive(false);
		// The handler detaches first so a repeat event cannot generate rewards twice. The rewards
		// come from the level stored by Open.
		RewardsRegistry claimedRewards = CityManager.Instance.GenerateCityLevelUpRewards(level, false);
		EventTracker.Instance.CityLevelUpRewardClaim(claimedRewards);

		chestRewardsWindowInstance.OpenAndShowAll(claimedRewards, this.GetType().ToString(), 0.4f);
		CityHud.Instance.SetObjectsToCanvasFront(new Transform[]{chestRewardsWindowInstance.transform});
	}
}
