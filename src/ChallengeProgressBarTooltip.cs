/*
 * Explains how many challenge points unlock the next difficulty. The configured base difficulty
 * decides the point threshold read from MapManager and the pair of difficulty names. Two
 * Inspector-assigned icons are shown beside these. All content is filled in before the base Show
 * is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



public class ChallengeProgressBarTooltip : GFFTooltip
{
    private static readonly string LOCALIZATION_KEY = "CHALLENGE_POINTS_TOOLTIP";
    private static readonly string DIFFICULTY_NORMAL_KEY = "DIFFICULTY_NORMAL";
    private static readonly string DIFFICULTY_HARD_KEY = "DIFFICULTY_HARD";
    private static readonly string DIFFICULTY_EPIC_KEY = "DIFFICULTY_EPIC";

    /// <summary>
    /// Only NORMAL and HARD are handled. For any other value the quantity stays "0" and both
    /// difficulty keys stay null.
    /// </summary>
    public MatchDifficulties baseDifficulty;
    public Sprite baseDifficultyIcon;
    public Sprite nextDifficultyIcon;
    public Image baseDifficultyImage;
    public Image nextDifficultyImage;
    public Text quantityText;
    public Text descriptionText;

    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
    {
        MapManager mapManagerInstance = MapManager.Instance;

        int challengePointsForUnlock = 0;
        string locDiff1 = null;
        string locDiff2 = null;
        // NORMAL pairs the normal-to-hard threshold with the NORMAL and HARD names. HARD pairs the
        // hard-to-epic threshold with the HARD and EPIC names.
        if (baseDifficulty == MatchDifficulties.NORMAL)
        {
            challengePointsForUnlock = mapManagerInstance.normalChallengesToUnlockHard;
            locDiff1 = DIFFICULTY_NORMAL_KEY;
            locDiff2 = DIFFICULTY_HARD_KEY;
        }
        else if (baseDifficulty == MatchDifficulties.HARD)
        {
            challengePointsForUnlock = mapManagerInstance.hardChallengesToUnlockEpic;
            locDiff1 = DIFFICULTY_HARD_KEY;
            locDiff2 = DIFFICULTY_EPIC_KEY;
        }
        quantityText.text = challengePointsForUnlock.ToString();
        baseDifficultyImage.sprite = baseDifficultyIcon;
        nextDifficultyImage.sprite = nextDifficultyIcon;

        string loc1 = RebornLocalization.Get(locDiff1);
        string loc2 = RebornLocalization.Get(locDiff2);
        // The template receives the localized names of the current and the next difficulty, in
        // that order.
        string desc = RebornLocalization.Get(LOCALIZATION_KEY, new string[] { loc1, loc2 });
        descriptionText.text = desc;
        descriptionText.ArabicFix();

        return base.Show(_target, _offset, _toolTipPosition, _doAnimation);
    }
}
