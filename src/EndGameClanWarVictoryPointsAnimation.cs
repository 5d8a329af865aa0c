/*
 * Builds the victory reward animation for a clan war match. It runs only when the local player
 * won; on a loss it returns null instead of a sequence. CustomAnimation fills the capture-point,
 * clan fame and clan XP labels, then chains everything onto one DOTween sequence: a background
 * fade, three AnimateScore reveals passed in by ref, and a final move-and-shrink to
 * destinationAnchor. The fame and XP labels show the localized max text instead of a number when
 * the clan war data reports the cap reached.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class EndGameClanWarVictoryPointsAnimation : EndGameWindowAnimationForMatchType
{
	private const string MAX_KEY = "_MAX";

	public Transform scoresParent;

	public Image scoresBackground;

	public GameObject capturePointParent;

	public Image capturePointIcon;

	public Text capturePointScoreLabel;

	public GameObject clanFameParent;

	public Image clanFameIcon;

	public Text clanFameValueLabel;

	public GameObject clanXpParent;

	public Image clanXpIcon;

	public Text clanXPValueLabel;

	public Transform destinationAnchor;

	public AudioClip appearSound;

	public ParticleSystem appearParticles;

	public float delay;

	public float fadeInTime = 0.3f;

	public float cupFadeInTime = 0.2f;

	public float cupScaleTime = 0.2f;

	public float scoresFadeInTime = 0.2f;

	public float scoresScaleTime = 0.2f;

	public float scaleTime = 0.25f;

	public float finalTweenTime = 0.25f;

	public override Sequence CustomAnimation(MatchResult _result)
	{
		Sequence sequence = null;
		// Callers get null here when the player did not win, so they must handle a missing
		// sequence.
		if (_result.IAmTheWinner())
		{
			sequence = DOTween.Sequence();
			base.gameObject.SetActive(value: true);
			ClanWarMultiplayerEvent clanWarMultiplayerEvent = _result.matchSnapshot.LoadBaseMatch<ClanWarMultiplayerEvent>();
			capturePointScoreLabel.text = $"+{clanWarMultiplayerEvent.CalculateMatchScore(_result)}";
			capturePointScoreLabel.ArabicFix();
			// From() turns the tween around: the background starts at alpha 0 and fades up to its
			// current color over fadeInTime.
			Tweener backgroundFade = DOTween.ToAlpha(() => scoresBackground.color, delegate(Color x)
			{
				scoresBackground.color = x;
			}, 0f, fadeInTime).From<Tweener>();
			// This tween and shrink are built now but appended only after the three score reveals,
			// so they play last.
			Tween moveToAnchor = DOTween.To(() => scoresParent.transform.position, delegate(Vector3 x)
			{
				scoresParent.transform.position = x;
			}, destinationAnchor.position, finalTweenTime);
			Tween shrink = DOTween.To(() => scoresParent.transform.localScale, delegate(Vector3 x)
			{
				// The target is an absolute scale of 0.7, not 0.7 times the current scale.
				scoresParent.transform.localScale = x;
			}, Vector3.one * 0.7f, finalTweenTime);
			sequence.Append(backgroundFade);
			AnimateScore(capturePointParent, capturePointIcon, capturePointScoreLabel, ref sequence);
			// At the cap the label shows the localized "_MAX" text rather than a "+N" reward
			// amount.
			if (IsClanFameAtMax())
			{
				clanFameValueLabel.text = RebornLocalization.Get("_MAX");
				clanFameValueLabel.ArabicFix();
			}
			else
			{
				clanFameValueLabel.text = $"+{clanWarMultiplayerEvent.GetClanFameReward()}";
				clanFameValueLabel.ArabicFix();
			}
			AnimateScore(clanFameParent, clanFameIcon, clanFameValueLabel, ref sequence);
			if (IsClanXpAtMax())
			{
				clanXPValueLabel.text = RebornLocalization.Get("_MAX");
				clanXPValueLabel.ArabicFix();
			}
			else
			{
				clanXPValueLabel.text = $"+{clanWarMultiplayerEvent.GetClanXpReward()}";
				clanXPValueLabel.ArabicFix();
			}
			AnimateScore(clanXpParent, clanXpIcon, clanXPValueLabel, ref sequence);
			// Join makes shrink start together with the move, so both last finalTweenTime.
			sequence.Append(moveToAnchor);
			sequence.Join(shrink);
		}
		return sequence;
	}

	/// <summary>
	/// Appends one reward's reveal to the shared sequence. The parent stays inactive until the icon
	/// fade finishes, and the label animates only after both icon tweens end.
	/// </summary>
	private void AnimateScore(GameObject _parent, Image _iconImage, Text _scoreLabel, ref Sequence _sequence)
	{
		_parent.SetActive(value: false);
		// A From() alpha tween, so the icon fades from transparent up to its current color over
		// cupFadeInTime.
		Tweener iconFade = DOTween.ToAlpha(() => _iconImage.color, delegate(Color x)
		{
			_iconImage.color = x;
		}, 0f, cupFadeInTime).From<Tweener>();
		iconFade.OnComplete(delegate
		{
			_parent.gameObject.SetActive(value: true);
		});
		// A From() tween that starts at 1.5 times the current scale and eases back with OutQuart
		// after the delay. For example, a scale of 1 starts at 1.5 and settles to 1.
		Tween iconPop = DOTween.To(() => _iconImage.transform.localScale, delegate(Vector3 x)
		{
			_iconImage.transform.localScale = x;
		}, _iconImage.transform.localScale * 1.5f, cupScaleTime).From<TweenerCore<Vector3, Vector3, VectorOptions>>().SetEase(Ease.OutQuart)
			.SetDelay(delay);
		// The sound and particles fire when the pop settles, at the icon's world position.
		iconPop.OnComplete(delegate
		{
			SoundManager.Instance.Play2DSound(appearSound, SoundManager.SoundMangerAudiomixers.FX_Master);
			ParticleSystemManager.Instance.Emit(appearParticles.gameObject, _iconImage.transform.position, adaptScale: true);
		});
		Tween labelFade = DOTween.ToAlpha(() => _scoreLabel.color, delegate(Color x)
		{
			_scoreLabel.color = x;
		}, 0f, scoresFadeInTime).From<Tweener>();
		Tween labelBounce = DOTween.To(() => _scoreLabel.transform.localScale, delegate(Vector3 x)
		{
			_scoreLabel.transform.localScale = x;
		}, _scoreLabel.transform.localScale * 1.5f, scoresScaleTime).From<TweenerCore<Vector3, Vector3, VectorOptions>>().SetEase(Ease.OutBounce)
			.SetDelay(delay);
		// The icon pop and icon fade start at the same point in the sequence. The label bounce and
		// fade start together once the longer of the two icon tweens ends.
		_sequence.Append(iconPop);
		_sequence.Join(iconFade);
		_sequence.Append(labelBounce);
		_sequence.Join(labelFade);
	}

	/// <summary>
	/// Returns true only during an active war with loaded data whose winning fame is at least
	/// MAX_WINNING_FAME; every other case reads as not capped.
	/// </summary>
	private bool IsClanFameAtMax()
	{
		bool result = false;
		if (ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar)
		{
			ClanWarsData clanWarData = ClanWarsManager.Instance.GetClanWarData();
			if (clanWarData != null && clanWarData.GetWinningFame() >= ClanWarsManager.MAX_WINNING_FAME)
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Same check as IsClanFameAtMax, applied to winning XP against MAX_WINNING_XP.
	/// </summary>
	private bool IsClanXpAtMax()
	{
		bool result = false;
		if (ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar)
		{
			ClanWarsData clanWarData = ClanWarsManager.Instance.GetClanWarData();
			if (clanWarData != null && clanWarData.GetWinningXP() >= ClanWarsManager.MAX_WINNING_XP)
			{
				result = true;
			}
		}
		return result;
	}
}
