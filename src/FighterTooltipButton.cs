/*
 * Carries the fighter data, power, stat bonuses and stats that FighterTooltip uses when it is
 * shown from this button.
 */
using System.Collections.Generic;
using UnityEngine;

public class FighterTooltipButton : GFFTooltipButton
{
    public FighterData fighterData;
    public int power;
    public Dictionary<StatType, float> fighterStatBonus;
    public FighterStats fighterStats;
}
