/*
 * Shows the animated promotion or demotion screen after a league division change. Open closes the
 * other windows and the HUD selection buttons, and hides the floating HUD layers. It fills in
 * localized texts and the ray color for the direction of the change, then builds one DOTween
 * sequence. In that sequence the medal and title fade in, and the medal fades out and switches to
 * the new division's icon. The medal then fades back and punches to size with a sound and glow,
 * the rays flash, and the tap prompt appears as background taps are hooked up. Close reverses the
 * HUD, tween and handler changes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class DivisionChangeWindow : GFFWindow
{
	private static readonly string PROMOTED_TITLE_KEY = "PROMOTED_TITLE";
	private static readonly string DEMOTED_TITLE_KEY = "DEMOTED_TITLE";
	private static readonly string LEAGUE_LEVEL_KEY = "LEAGUE_LEVEL";
	private static readonly string DIVISION_PROMOTED_MSG_KEY = "DIVISION_PROMOTED_MSG";
	private static readonly string DIVISION_DEMOTED_MSG_KEY = "DIVISION_DEMOTED_MSG";
	private static readonly string DIVISION_PROMOTED_MAX_MSG_KEY = "DIVISION_PROMOTED_MAX_MSG";

	public CanvasGroup medalAndTitle;
	public CanvasGroup title;
	public CanvasGroup touchToClaim;
	public Image yellowRays;
	public Image divisionImage;
	public DivisionLogo divisionLogo;
	public AudioClip gainDivisionJingle;
	public AudioClip loseDivisionJingle;
	public AudioClip punchClipPromote;
	public AudioClip punchClipDemote;
	public RectTransform medalAnchor, chestAnchor, rewardsWindowAnchor;

	public GameObject glowParticlePromoting;
	public GameObject glowParticleDemoting;
	public LeagueEvent leagueEvent;
	public Text mainTitle, leagueLevelTitle, msg;
	public Color promoteRaysColor;
	public Color demoteRaysColor;

	/// <summary>
	/// Built fresh on each Open; drives all medal, title, ray-flash and tap-prompt animation.
	/// </summary>
	Sequence mySequence = null;
	/// <summary>
	/// Captured in Awake before any tween moves them, so ResetTweenedElements can put the medal and
	/// title back.
	/// </summary>
	private Vector3 medalOriginalPos;
	private Vector3 titleOriginalPos;

	protected override void Awake()
	{
		base.Awake();
		gameObject.SetActive(false);
		// The base window's background close is turned off; Open subscribes
		// HandleBackgroundClicked only at the end of its sequence, so taps during the animation do
		// nothing.
		closeIfBackgroundIsClicked = false;

		medalOriginalPos = divisionImage.transform.localPosition;
		titleOriginalPos = title.transform.localPosition;

		glowParticlePromoting.gameObject.SetActive(false);
		glowParticleDemoting.gameObject.SetActive(false);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	public void Open(int _currentDivision, int _newDivision)
	{
		GFFWindow.CloseAll(this);

		CityHud.Instance.buildingSelectedButtons.Close();
		CityHud.Instance.obstacleSelectedButtons.Close();

		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 0;
		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 0;

		base.Open();

		// An equal division counts as not promoting, so 4 to 4 takes the demotion texts, sound and
		// tracking event.
		var promoting = _newDivision > _currentDivision;
		var newDivisionName = divisionLogo.GetDivisionName(_newDivision, leagueEvent);

		mainTitle.text = !promoting ? RebornLocalization.Get(DEMOTED_TITLE_KEY): RebornLocalization.Get(PROMOTED_TITLE_KEY);
		mainTitle.ArabicFix();

		leagueLevelTitle.text = RebornLocalization.Get(LEAGUE_LEVEL_KEY, newDivisionName);
		leagueLevelTitle.ArabicFix();

		if (promoting)
		{
			// Reaching the division reported by GetMaxDivisions(false) swaps in the
			// maximum-promotion message.
			if (_newDivision == leagueEvent.GetMaxDivisions(false))
			{
				msg.text = RebornLocalization.Get(DIVISION_PROMOTED_MAX_MSG_KEY, newDivisionName);
				msg.ArabicFix();
			}
			else
			{
				msg.text = RebornLocalization.Get(DIVISION_PROMOTED_MSG_KEY, newDivisionName);
				msg.ArabicFix();
			}

			yellowRays.color = promoteRaysColor;
			SoundManager.Instance.Play2DSound(gainDivisionJingle, SoundManager.SoundMangerAudiomixers.kUI);
			// The rays spin forever, every 20 s when promoted and every 50 s when demoted, until
			// Close kills them.
			yellowRays.transform.DORotate(new Vector3(0, 0, 360), 20f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);

			EventTracker.Instance.DivisionUp(newDivisionName);
			
		}
		else
		{
			// The demotion message takes no division name.
			msg.text = RebornLocalization.Get(DIVISION_DEMOTED_MSG_KEY);
			msg.ArabicFix();

			yellowRays.color = demoteRaysColor;
			SoundManager.Instance.Play2DSound(loseDivisionJingle, SoundManager.SoundMangerAudiomixers.kUI);
			yellowRays.transform.DORotate(new Vector3(0, 0, 360), 50f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);

			EventTracker.Instance.DivisionDown(newDivisionName);
		}

		// The big icon starts on the old division; the OnComplete of tweenMedalDisappear switches
		// it to the new one.
		divisionLogo.InitializeBigIcon(leagueEvent, _currentDivision);

		//Secuence

		mySequence = DOTween.Sequence();

		Ease punchin = Ease.OutCubic;
		// 0.8 s for the opening fade and scale-in.
		float fadeDur = 0.4f * 2f;

		// From() plays these tweens from the given value to the current one, so alpha rises from 0
		// and scale shrinks from 2 to the object's current size.
		var tweenMedalAndTitleAppear = DOTween.To(() => medalAndTitle.alpha, x => medalAndTitle.alpha = x, 0, fadeDur).From();
		mySequence.Append(tweenMedalAndTitleAppear);

		var tweenMedalAppear = divisionImage.transform.DOScale(2f, fadeDur).From().SetEase(punchin);
		mySequence.Join(tweenMedalAppear);

		var tweenTildeAppear = title.transform.DOScale(2f, fadeDur).From().SetEase(punchin);
		mySequence.Join(tweenTildeAppear);

		var fadeDur2 = 0.5f;
		// After the medal fades out over 0.5 s, its icon becomes the new division and its scale
		// jumps to 2, so the punch tween below shrinks it back to 1.
		var tweenMedalDisappear = DOTween.ToAlpha(() => divisionImage.color, x => divisionImage.color = x, 0, fadeDur2).OnComplete(() =>
				{
					divisionLogo.InitializeBigIcon(leagueEvent, _newDivision);
					divisionImage.transform.localScale = Vector3.one * 2;
				});
		mySequence.Append(tweenMedalDisappear);

		// The reassigned ease is used for the 0.2 s fade-back and again for the demotion punch.
		punchin = Ease.OutExpo;
		var tweenMedalAppear2 = DOTween.ToAlpha(() => divisionImage.color, x => divisionImage.color = x, 1, 0.2f).SetEase(punchin);
		mySequence.Append(tweenMedalAppear2);

		float punchTime = 0.65f;
		float punchDelay = 0.1f;

		Tween punchTween = null;

		if (promoting)
		{
			// Promotion overshoots with an elastic ease; demotion settles with OutExpo.
			punchTween = DOTween.To(() => divisionImage.transform.localScale, x => divisionImage.transform.localScale = x, Vector3.one, punchTime).
			SetEase(Ease.OutElastic);
		}
		else
		{
			punchTween = DOTween.To(() => divisionImage.transform.localScale, x => divisionImage.transform.localScale = x, Vector3.one, punchTime).SetEase(punchin);
		}

		// The appended tweens of 0.8, 0.5 and 0.2 s make the sequence 1.5 s long here. So the
		// sound and glow fire at 1.4 s, the same moment the punch tween starts on the next insert.
		mySequence.InsertCallback(mySequence.Duration(true) - punchDelay, () =>
			{
				if (promoting)
				{
					SoundManager.Instance.Play2DSound(punchClipPromote, SoundManager.SoundMangerAudiomixers.kUIBack);
					glowParticlePromoting.gameObject.SetActive(true);
				}
				else
				{
					SoundManager.Instance.Play2DSound(punchClipDemote, SoundManager.SoundMangerAudiomixers.kUIBack);
					glowParticleDemoting.gameObject.SetActive(true);
				}
			});

		mySequence.Insert(mySequence.Duration(true) - punchDelay, punchTween);

		// Ray alpha goes to 1 and back over 0.65 s (two yoyo loops of 0.325 s), starting 0.1 s
		// before the punch ends at 2.05 s.
		var tweenMedalYellowRay = DOTween.ToAlpha(() => yellowRays.color, x => yellowRays.color = x, 1f, punchTime / 2f).SetLoops(2, LoopType.Yoyo);
		mySequence.Insert(mySequence.Duration(true) - punchDelay, tweenMedalYellowRay);

		// Runs once every tween above has finished; only from here on can a background tap close
		// the window.
		mySequence.AppendCallback(() =>
			{
				touchToClaim.gameObject.SetActive(true);
				instancedBackground.GetComponent<RebornButton>().OnClickEvent += HandleBackgroundClicked;
			});

		float tapFadeDur = 0.3f;

		var tweenTapToClaimAppear = DOTween.To(()=> touchToClaim.alpha, x=> touchToClaim.alpha = x, 0, tapFadeDur).From();
		var tweenTapToClaimScale = touchToClaim.transform.DOScale(2f, tapFadeDur).From();
		mySequence.Append(tweenTapToClaimAppear);
		// Starts the scale-in together with the fade just appended; both last 0.3 s.
		mySequence.Insert(mySequence.Duration(true) - tweenTapToClaimAppear.Duration(true), tweenTapToClaimScale);

		mySequence.Play();
	}

	public override void Close(bool _withAnimation)
	{
		base.Close(_withAnimation);
		// Removing the handler has no effect when the sequence never reached the callback that
		// added it.
		instancedBackground.GetComponent<RebornButton>().OnClickEvent -= HandleBackgroundClicked;

		ResetTweenedElements();
		// Stops the endlessly looping ray rotation started in Open.
		yellowRays.transform.DOKill();

		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 1;
		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 1;
	}

	/// <summary>
	/// Restores the scale, position, glow and title alpha that the sequence changes, so the next
	/// Open starts from the same layout.
	/// </summary>
	void ResetTweenedElements()
	{
		divisionImage.transform.localScale = Vector3.one;
		title.transform.localScale = Vector3.one;

		divisionImage.transform.localPosition = medalOriginalPos;
		title.transform.localPosition = titleOriginalPos;

		glowParticlePromoting.gameObject.SetActive(false);
		glowParticleDemoting.gameObject.SetActive(false);
		title.alpha = 1;
	}

	private void HandleBackgroundClicked(GameObject _source)
	{
		// Closes at once, without the closing animation.
		Close(false);
	}
}
