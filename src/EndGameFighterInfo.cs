/*
 * Drives one fighter's panel on the end-game screen. The panel is placed horizontally under the
 * fighter's position as seen by the combat camera. It then plays three sections one after another:
 * XP gained, health change, and a summary. Initialize stores the fighter and its result in fields,
 * and the XP, health and summary methods read those fields, so they only work after it. Each
 * section slides in through Appear. The XP and health panels fade out and deactivate when their
 * own sub-sequence ends, while the summary stays. Sounds are skipped when EndGameWindow.Skipped is
 * set.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class EndGameFighterInfo : MonoBehaviour
{
	public Camera hudCamera;

	public Text fighterName;

	public Color negativeColor;

	public AudioClip positiveSound;

	public AudioClip negativeSound;

	public AudioClip appearSound;

	public AudioClip levelUp;

	public ParticleSystem positiveParticles;

	public ParticleSystem negativeParticles;

	public Color boosterColor;

	[Header("XP")]
	public GameObject xpParent;

	public Slider xpSlider;

	public Text xpText;

	public GameObject levelUpParent;

	public GameObject xpBoosterArrow;

	[Header("HEALTH")]
	public GameObject healthParent;

	public Slider healthSlider;

	public Text healthText;

	public GameObject hpBoosterArrow;

	[Header("SUMMARY")]
	public GameObject summaryParent;

	public Text summaryXP;

	public Text summaryHealth;

	public Text trainingRefreshed;

	public GameObject summaryXPArrow;

	public GameObject summaryHPArrow;

	public Color specialXPColor = Color.white;

	private FighterData fighter;

	private MatchResult.FighterResult result;

	/// <summary>
	/// Pause appended after each section before the next one slides in.
	/// </summary>
	private static readonly float DELAY_BETWEEN_PARTS = 1.2f;

	/// <summary>
	/// Short pause between a bar finishing its fill and its text punch.
	/// </summary>
	private static readonly float INTERVAL_TO_WATCH_BAR = 0.1f;

	/// <summary>
	/// Static, so every panel raises the same event; it carries the fighter id when that fighter's
	/// XP bar reaches a new level.
	/// </summary>
	public static event Action<string> OnLevelUp;

	private void OnDestroy()
	{
		// Clearing a static event drops the subscribers of all instances, not just this one.
		EndGameFighterInfo.OnLevelUp = null;
	}

	public Sequence Initialize(FighterData _fighter, MatchResult.FighterResult _fighterResult, Vector3 _position, int _index)
	{
		fighter = _fighter;
		result = _fighterResult;
		xpParent.gameObject.SetActive(value: false);
		healthParent.gameObject.SetActive(value: false);
		summaryParent.gameObject.SetActive(value: false);
		// World position goes to the combat camera's viewport and then to the HUD space. Only x is
		// applied, so the panel keeps its layout height and depth.
		Vector3 viewportPosition = CombatManager.Instance.CombatCamera.GetComponent<Camera>().WorldToViewportPoint(_position);
		Vector3 screenPosition = ViewportToScreenPoint(viewportPosition);
		Vector3 currentPosition = GetComponent<RectTransform>().position;
		GetComponent<RectTransform>().position = new Vector3(screenPosition.x, currentPosition.y, currentPosition.z);
		// Lifts the panel by the tooltip margin; the replay path leaves this out.
		GetComponent<RectTransform>().anchoredPosition += new Vector2(0f, Tooltip.BottomhMargin);
		// Hero names are treated as localization keys, while other fighters' names are shown as
		// stored.
		if (_fighter.type != FighterTypes.HERO)
		{
			fighterName.text = _fighter.name;
		}
		else
		{
			fighterName.text = RebornLocalization.Get(_fighter.name);
		}
		fighterName.ArabicFix();
		Sequence sequence = DOTween.Sequence();
		Sequence xpSequence = DOTween.Sequence();
		Appear(xpParent, xpSequence);
		XpAnimation(xpSequence);
		Sequence healthSequence = DOTween.Sequence();
		Appear(healthParent, healthSequence);
		HealthAnimation(healthSequence);
		Sequence summarySequence = DOTween.Sequence();
		// The summary passes _autoDisable false, so it stays on screen after the sequence ends.
		Appear(summaryParent, summarySequence, _autoDisable: false);
		SummaryAnimation(summarySequence);
		// Appending the sub-sequences plays XP, then health, then summary, each waiting for the
		// previous one to finish.
		sequence.Append(xpSequence);
		sequence.Append(healthSequence);
		sequence.Append(summarySequence);
		return sequence;
	}

	/// <summary>
	/// Does the same setup as Initialize without the margin lift and builds no animations. It
	/// returns an empty sequence, and the section panels stay hidden.
	/// </summary>
	public Sequence InitializeForReplay(FighterData _fighter, MatchResult.FighterResult _fighterResult, Vector3 _position, int _index)
	{
		fighter = _fighter;
		result = _fighterResult;
		xpParent.gameObject.SetActive(value: false);
		healthParent.gameObject.SetActive(value: false);
		summaryParent.gameObject.SetActive(value: false);
		Vector3 viewportPosition = CombatManager.Instance.CombatCamera.GetComponent<Camera>().WorldToViewportPoint(_position);
		Vector3 screenPosition = ViewportToScreenPoint(viewportPosition);
		Vector3 currentPosition = GetComponent<RectTransform>().position;
		GetComponent<RectTransform>().position = new Vector3(screenPosition.x, currentPosition.y, currentPosition.z);
		if (_fighter.type != FighterTypes.HERO)
		{
			fighterName.text = _fighter.name;
		}
		else
		{
			fighterName.text = RebornLocalization.Get(_fighter.name);
		}
		fighterName.ArabicFix();
		return DOTween.Sequence();
	}

	public void XpAnimation(Sequence _sequence)
	{
		// The bar animates only when the stored progress is below 1 and the result is higher. For
		// example, 0.4 going to 1.2 fills the bar to 1 (clamped) and triggers the level-up. If no
		// branch matches, the text keeps its earlier content and only the final pause is added.
		float expProgress = fighter.GetExpProgress(false, false);
		float currentLevelProgress = result.currentLevelProgress;
		if (expProgress < 1f && currentLevelProgress > expProgress)
		{
			xpText.text = "+" + result.xp;
			xpText.ArabicFix();
			Tween t = AnimateSlider(xpSlider, expProgress, Mathf.Clamp01(currentLevelProgress), 0.3f);
			Tween tween = PunchText(xpText, 0.2f);
			_sequence.Append(t);
			_sequence.AppendInterval(INTERVAL_TO_WATCH_BAR);
			_sequence.Append(tween);
			// A progress of 1 or more means a level was gained. The level-up display, sound and
			// event wait until the text punch ends, and then 0.2 s is added.
			if (currentLevelProgress >= 1f)
			{
				tween.OnComplete(delegate
				{
					levelUpParent.gameObject.SetActive(value: true);
					if (!EndGameWindow.Skipped)
					{
						SoundManager.Instance.Play2DSound(levelUp, SoundManager.SoundMangerAudiomixers.FX_Master);
					}
					if (EndGameFighterInfo.OnLevelUp != null)
					{
						EndGameFighterInfo.OnLevelUp(fighter.id);
					}
				});
				_sequence.AppendInterval(0.2f);
			}
		}
		else if (result.xpGainReason == MatchResult.FighterResult.XpGainReason.LevelClamped)
		{
			xpText.text = RebornLocalization.Get("_MAX");
			xpText.ArabicFix();
			// 0.5 + INTERVAL equals the animated branch's 0.3 slider + 0.1 pause + 0.2 punch, so
			// every branch takes the same time.
			_sequence.AppendInterval(0.5f + INTERVAL_TO_WATCH_BAR);
		}
		else if (result.xpGainReason == MatchResult.FighterResult.XpGainReason.NoParticipation)
		{
			xpText.text = "+" + result.xp;
			xpText.ArabicFix();
			_sequence.AppendInterval(0.5f + INTERVAL_TO_WATCH_BAR);
		}
		else if (result.xp == 0)
		{
			xpText.text = "0";
			xpText.ArabicFix();
			xpSlider.value = expProgress;
			_sequence.AppendInterval(0.5f + INTERVAL_TO_WATCH_BAR);
		}
		// The booster tint is applied after the branches, so it overrides any text color set
		// above.
		if (BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.XP))
		{
			xpText.color = boosterColor;
			xpBoosterArrow.SetActive(value: true);
		}
		_sequence.AppendInterval(DELAY_BETWEEN_PARTS);
	}

	public void HealthAnimation(Sequence _sequence)
	{
		if (result.healthProgressDiff != 0f)
		{
			// The difference is shown as a rounded percent. For example, 0.234 shows "+23%" and
			// -0.1 shows "-10%" in negativeColor with the negative punch effects.
			float percentDiff = Mathf.Round(result.healthProgressDiff * 100f);
			string text = percentDiff + "%";
			healthText.text = ((!(result.healthProgressDiff > 0f)) ? text : ("+" + text));
			healthText.ArabicFix();
			// A zero or positive difference keeps the label's current color.
			healthText.color = ((!(result.healthProgressDiff >= 0f)) ? negativeColor : healthText.color);
			Tween t = AnimateSlider(healthSlider, fighter.normalizedHealth, result.normalizedHealth, 0.3f);
			Tween tween = PunchText(healthText, 0.2f, result.healthProgressDiff > 0f);
			_sequence.Append(t);
			_sequence.AppendInterval(INTERVAL_TO_WATCH_BAR);
			_sequence.Append(tween);
			_sequence.AppendInterval(DELAY_BETWEEN_PARTS);
		}
		else
		{
			healthSlider.normalizedValue = result.normalizedHealth;
			// The displayed health is capped at 100%, although the slider still gets the raw
			// value.
			float cappedPercent = ((!(result.normalizedHealth * 100f > 100f)) ? (result.normalizedHealth * 100f) : 100f);
			healthText.text = Mathf.Round(cappedPercent) + "%";
			healthText.ArabicFix();
			// The wait matches the animated branch's total (0.3 + 0.1 + 0.2 + 1.2 s), so the
			// summary starts at the same time either way.
			_sequence.AppendInterval(0.3f + INTERVAL_TO_WATCH_BAR + 0.2f + DELAY_BETWEEN_PARTS);
		}
		// A healing booster or healing perk overrides the negative color set above.
		if (BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.HEALING) || PerksManager.instance.ThisPerkIsActive(PerkType.HEALING))
		{
			healthText.color = boosterColor;
			hpBoosterArrow.SetActive(value: true);
		}
	}

	/// <summary>
	/// Appends nothing to the sequence; it only fills the summary texts before they appear. It
	/// reads xpText.text and healthText.color, so it must run after XpAnimation and
	/// HealthAnimation.
	/// </summary>
	public void SummaryAnimation(Sequence _sequence)
	{
		string text = string.Empty;
		Color color = Color.white;
		if (result.xpGainReason == MatchResult.FighterResult.XpGainReason.LevelClamped)
		{
			text = RebornLocalization.Get("_MAX");
			color = specialXPColor;
		}
		else
		{
			text = xpText.text;
		}
		summaryXP.text = text;
		summaryXP.ArabicFix();
		summaryXP.color = color;
		summaryHealth.text = Mathf.Round(result.normalizedHealth * 100f) + "%";
		summaryHealth.ArabicFix();
		// This copies the health label's final color, which may already be the negative or booster
		// color. The arrow below depends only on the healing booster, not on the perk.
		summaryHealth.color = healthText.color;
		if (BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.HEALING))
		{
			summaryHealth.color = boosterColor;
			summaryHPArrow.SetActive(value: true);
		}
		if (BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.XP))
		{
			summaryXP.color = boosterColor;
			summaryXPArrow.SetActive(value: true);
		}
		if (result.trainingLossRefreshedFeedback)
		{
			trainingRefreshed.gameObject.SetActive(value: true);
		}
		else
		{
			trainingRefreshed.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// The parent is activated at build time. It starts 2 units below its position and slides up
	/// over 0.3 s, with the appear sound at the end.
	/// </summary>
	private void Appear(GameObject _parent, Sequence _sequence, bool _autoDisable = true)
	{
		_parent.gameObject.SetActive(value: true);
		float duration = 0.3f;
		Tween t = DOTween.To(() => _parent.transform.position, delegate(Vector3 x)
		{
			_parent.transform.position = x;
		}, _parent.transform.position + Vector3.down * 2f, duration).From<TweenerCore<Vector3, Vector3, VectorOptions>>().OnComplete(delegate
		{
			if (!EndGameWindow.Skipped)
			{
				SoundManager.Instance.Play2DSound(appearSound, SoundManager.SoundMangerAudiomixers.FX_Master);
			}
		});
		_sequence.Append(t);
		_sequence.AppendInterval(INTERVAL_TO_WATCH_BAR);
		if (_autoDisable)
		{
			// This requires a CanvasGroup on the parent. The fade-out runs as a separate tween
			// once this section's sub-sequence completes.
			_sequence.OnComplete(delegate
			{
				CanvasGroup component = _parent.GetComponent<CanvasGroup>();
				component.DOFade(0f, 0.2f).OnComplete(delegate
				{
					_parent.gameObject.SetActive(value: false);
				});
			});
		}
	}

	private Tween AnimateSlider(Slider _slider, float _from, float _to, float _time)
	{
		// The start value is set right away when the sequence is built, so the bar already shows
		// it before the tween plays.
		_slider.value = _from;
		Tween result = DOTween.To(() => _slider.value, delegate(float x)
		{
			_slider.value = x;
		}, _to, _time);
		return result;
	}

	/// <summary>
	/// The text is hidden until the tween starts. It then grows to an absolute scale of 1.5 over
	/// half the time and yoyos back over the other half.
	/// </summary>
	private Tween PunchText(Text _text, float _time, bool _positive = true)
	{
		_text.gameObject.SetActive(value: false);
		Tween punchTween = DOTween.To(() => _text.transform.localScale, delegate(Vector3 x)
		{
			_text.transform.localScale = x;
		}, Vector3.one * 1.5f, _time / 2f).SetLoops(2, LoopType.Yoyo).OnStart(delegate
		{
			_text.gameObject.SetActive(value: true);
		});
		punchTween.OnStepComplete(delegate
		{
			// After the first loop the text is at its largest, so the sound and particles play
			// once at the peak.
			if (punchTween.CompletedLoops() == 1 && !EndGameWindow.Skipped)
			{
				if (_positive)
				{
					SoundManager.Instance.Play2DSound(positiveSound, SoundManager.SoundMangerAudiomixers.FX_Master);
					ParticleSystemManager.Instance.Emit(positiveParticles.gameObject, _text.transform.position, adaptScale: true);
				}
				else
				{
					SoundManager.Instance.Play2DSound(negativeSound, SoundManager.SoundMangerAudiomixers.FX_Master);
					ParticleSystemManager.Instance.Emit(negativeParticles.gameObject, _text.transform.position, adaptScale: true);
				}
			}
		});
		return punchTween;
	}

	private Vector3 ViewportToScreenPoint(Vector3 _viewport)
	{
		if (hudCamera == null)
		{
			// The HUD camera is looked up once through the canvas on the object tagged "HudCamera"
			// and cached in the field.
			hudCamera = GameObject.FindGameObjectWithTag("HudCamera").GetComponent<Canvas>().worldCamera;
		}
		if (hudCamera != null)
		{
			Vector3 result = hudCamera.ViewportToWorldPoint(_viewport);
			// The point is placed twice the near clip distance in front of the camera, so the HUD
			// camera can render it.
			result.z = hudCamera.transform.position.z + hudCamera.nearClipPlane * 2f;
			return result;
		}
		// With no camera, the fallback is plain pixel coordinates at depth 0.
		return new Vector3(_viewport.x * (float)Screen.width, _viewport.y * (float)Screen.height, 0f);
	}
}
