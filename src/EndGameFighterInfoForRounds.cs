/*
 * Fills one end-of-match row for a single fighter and returns a fade-in tween for the caller to
 * chain. Initialize sets the name, thumbnail, XP, health and class icon, then builds the sequence.
 * The request key it builds for the thumbnail draw is kept in a field so OnDisable can hand the
 * same key to RemoveAsyncRequest.
 */
using DG.Tweening;
using GeneraLocalization;
using UnityEngine;
using UnityEngine.UI;

public class EndGameFighterInfoForRounds : MonoBehaviour
{
    public Text fighterName;
    public Text xpLabel;
    public Text healthLabel;
    public Thumbnail thumbnail;
    public Image classIcon;

    public Color negativeColor;

    string asyncRequest;

    public void OnDisable()
    {
        FighterManager.Instance.RemoveAsyncRequest(asyncRequest);
    }

    public Sequence Initialize(MatchResult.FighterResult _result, FighterData _fighterData)
    {
        // Only hero names are localized; other fighter types show their stored name as is.
        if(_fighterData.type != FighterTypes.HERO)
        {
            fighterName.text = _fighterData.name;
        }
        else
        {
            fighterName.text = RebornLocalization.Get(_fighterData.name);
        }
        fighterName.ArabicFix();

        // The same key goes to the thumbnail draw and later to RemoveAsyncRequest, so both calls
        // must use this exact string.
        asyncRequest = string.Format("{0}{1}", name, _fighterData.id);
        FighterThumbnailsDrawerHelper.DrawThumbnail(thumbnail, _fighterData, asyncRequest);
        SetXP(_result, _fighterData);
        SetHealth(_result);   
        
        if(classIcon != null)
        {
            classIcon.sprite = FighterManager.Instance.GetClassSprite(_fighterData.type);
        }

        var cg = GetComponent<CanvasGroup>();

        var seq = DOTween.Sequence();

        // From() makes the row start at zero alpha and fade to its current alpha over 0.25 s after
        // a 0.1 s delay; a CanvasGroup must be on this object.
        var tween = cg.DOFade(0f, 0.25f).From().SetDelay(0.1f).SetEase(Ease.InCubic);

        seq.Append(tween);

        return seq;
    }

    void SetXP(MatchResult.FighterResult _result, FighterData _fighter)
    {
        float currentProgress = _fighter.GetExpProgress();
        float nextProgress = _result.currentLevelProgress;
        // "+xp" shows when stored progress is at most 1 and the result did not drop it, e.g. 0.4
        // to 0.7; otherwise the max label shows only for a level clamp, and in any other case the
        // label keeps its previous text.
        if(currentProgress <= 1 && nextProgress >= currentProgress)
        {
            xpLabel.text = "+" + _result.xp;
            xpLabel.ArabicFix();
        }
        else if (_result.xpGainReason == MatchResult.FighterResult.XpGainReason.LevelClamped)
        {
            xpLabel.text = RebornLocalization.Get("_MAX");
            xpLabel.ArabicFix();
        }
    }

    void SetHealth(MatchResult.FighterResult _result)
    {
        if(_result.healthProgressDiff != 0f)
        {
            // The diff is a fraction: 0.123 gives "12%", shown as "+12%", while -0.2 gives "-20%"
            // in negativeColor; positive diffs keep the current color.
            string text = Mathf.Round(_result.healthProgressDiff * 100) + "%";
            healthLabel.text = _result.healthProgressDiff > 0 ? "+" + text : text;
            healthLabel.ArabicFix();
            healthLabel.color = _result.healthProgressDiff < 0 ? negativeColor : healthLabel.color;
        }
        else
        {
            // With no change the absolute health shows without a sign, e.g. 0.85 gives "85%".
            healthLabel.text = Mathf.Round(_result.normalizedHealth * 100) + "%";
            healthLabel.ArabicFix();
        }
    }
}
