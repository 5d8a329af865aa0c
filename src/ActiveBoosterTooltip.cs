/*
 * Shows which boosters are currently active, with one section each for health, XP and training.
 * Show hides all three sections and sets IsActive. From then on, each Update asks BoosterManager
 * for the active boosters, turns on the matching sections and rewrites their bonus and
 * remaining-time text. Because this runs every frame, the countdown stays live while the tooltip
 * is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class ActiveBoosterTooltip : GFFTooltip
{
    public GameObject healthSection;
    public GameObject XPSection;
    public GameObject TrainingSection;

    public Text HealthInfo;
    public Text XPInfo;
    public Text TrainingInfo;

    public Text HealthTime;
    public Text XPTime;
    public Text TrainingTime;

    /// <summary>
    /// Set by Show. Until the first Show, Update only runs the base behaviour and does no booster
    /// lookups.
    /// </summary>
    protected bool IsActive = false;
    

    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition
        , Action _doAnimation)
    {
        Tooltip result = base.Show(_target, _offset, _toolTipPosition, _doAnimation);

        healthSection.SetActive(false);
        XPSection.SetActive(false);
        TrainingSection.SetActive(false);
        IsActive = true;
        return result;
    }

    protected override void Update()
    {
        if (IsActive)
        {
            // Runs before base.Update, so the section visibility and text are already current for
            // this frame.
            CheckActiveBoosters();
        }
        base.Update();
    }

    protected void CheckActiveBoosters()
    {
        List<ConsumableBoosterPrefab> activeBoosters = BoosterManager.Instance.GetActiveBoosters();
        foreach(ConsumableBoosterPrefab bp in activeBoosters)
        {
            // The cast assumes every active booster's definition is a ConsumableBooster. The three
            // branches below match by boosterType, and any other type shows nothing.
            ConsumableBooster cBooster = (ConsumableBooster) bp.GetConsumableItemDefinition();
            if(cBooster.boosterType == global::BoosterType.HEALTH)
            {
                healthSection.SetActive(true);
                // The health value is treated as a fraction, so 0.25 becomes the argument "25" and
                // displays as "+25" in the localized template.
                HealthInfo.text = "+" + RebornLocalization.Get("ACTIVE_HEALTH_BOOSTER_INFO", new string[] { (cBooster.value * 100f)+"" });
                HealthInfo.ArabicFix();
                HealthTime.text = GetPendingTimeText(cBooster.boosterType);
                HealthTime.ArabicFix();
            }
            else if (cBooster.boosterType == global::BoosterType.XP)
            {
                XPSection.SetActive(true);
                // The XP value is treated as a multiplier, so 1 is removed first: 1.5 gives (0.5 *
                // 100) = "50", shown as "+50".
                XPInfo.text = "+" + RebornLocalization.Get("ACTIVE_XP_BOOSTER_INFO", new string[] { ((cBooster.value - 1f) * 100f) +"" });
                XPInfo.ArabicFix();
                XPTime.text = GetPendingTimeText(cBooster.boosterType);
                XPTime.ArabicFix();
            }
            else if (cBooster.boosterType == global::BoosterType.TRAINING)
            {
                TrainingSection.SetActive(true);
                TrainingInfo.text = RebornLocalization.Get("ACTIVE_TRAINING_BOOSTER_INFO");
                TrainingInfo.ArabicFix();
                TrainingTime.text = GetPendingTimeText(cBooster.boosterType);
                TrainingTime.ArabicFix();
            }
        }
    }

    /// <summary>
    /// Builds the "TIME_LEFT" text and then appends only the non-zero parts of the remaining time.
    /// Days are not padded, while hours, minutes and seconds are padded to two digits. For example,
    /// 3605 s is 1h 0m 5s and becomes "01h 05s". If the time is zero or negative, only the prefix
    /// and its trailing space are returned.
    /// </summary>
    protected string GetPendingTimeText(global::BoosterType boosterType)
    {
        string result = RebornLocalization.Get("TIME_LEFT") +" ";
        float time = BoosterManager.Instance.GetPendingTime(boosterType);
        if (time > 0f)
        {
            TimeSpan ts = TimeSpan.FromSeconds(time);
            int days = ts.Days;
            int hours = ts.Hours;
            if (days>0)
            {
                result = result + days + "d ";
            }
            if (hours > 0)
            {
                if(hours<10) result += "0";
                result = result + hours + "h ";
            }
            if(ts.Minutes> 0)
            {
                if (ts.Minutes < 10) result += "0";
                result = result + ts.Minutes + "m ";
            }
            if (ts.Seconds > 0)
            {
                if (ts.Seconds < 10) result += "0";
                result = result + ts.Seconds + "s";
            }
        }
        return result;
    }
}
