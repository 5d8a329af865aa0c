/*
 * Handles a selected booster whose type already has an active booster. Open shows the active
 * booster's remaining time and effect. Update refreshes the countdown each frame while the window
 * is open. UseBooster disables the active booster, uses the selected one, then closes and raises
 * OnConflictWindowClosed with true; a plain Close raises it with false.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
public class GFFStorehouseConflictWindow : MonoBehaviour {

    #region Events

    /// <summary>
    /// Raised by Close with true after the selected booster was used, and with false otherwise.
    /// </summary>
    public static event Action<bool> OnConflictWindowClosed;

    #endregion

    #region Public properties

    public Text DescriptionText;

    public Text PendingTimeText;

    public Text BoosterInfoText;

    #endregion

    #region Protected properties

    /// <summary>
    /// The booster the player picked; currentBooster is the active one that BoosterManager returns
    /// for the same boosterType.
    /// </summary>
    protected ConsumableBoosterPrefab selectedBooter;

    protected ConsumableBoosterPrefab currentBooster;

    protected ConsumableBooster currentConsumableBoosterDefinition;

    /// <summary>
    /// Gates the per-frame countdown in Update; it is set at the end of Open and cleared in Close.
    /// </summary>
    protected bool IsOpen;

    #endregion

    #region MonoBehaviour callbacks

    void Update()
    {
        if (IsOpen && currentConsumableBoosterDefinition!=null)
        {
            PendingTimeText.text = GetPendingTimeText(currentConsumableBoosterDefinition.boosterType);
        }
    }

    #endregion

    #region Public methods

    public void Open(ConsumableBoosterPrefab booster)
    {
        selectedBooter = booster;

        currentConsumableBoosterDefinition =
            (ConsumableBooster)selectedBooter.GetConsumableItemDefinition();

        currentBooster = BoosterManager.Instance.GetActiveBooster(currentConsumableBoosterDefinition.boosterType);
        ConsumableBooster activeBoosterConsumableDefinition = (ConsumableBooster)currentBooster.GetConsumableItemDefinition();

        PendingTimeText.text = GetPendingTimeText(currentConsumableBoosterDefinition.boosterType);

        string boosterInfo = string.Empty;

        // Effect text comes from the active booster's value. HEALTH shows value×100, so 0.5 gives
        // "+50". XP shows (value−1)×100, so 1.5 gives "+50". TRAINING has fixed text, and other
        // types leave it empty.
        if (currentBooster.consumableDef.boosterType == BoosterType.HEALTH)
        {
            boosterInfo = "+" + RebornLocalization.Get("ACTIVE_HEALTH_BOOSTER_INFO", (activeBoosterConsumableDefinition.value * 100).ToString());
        }
        else if (currentBooster.consumableDef.boosterType == BoosterType.XP)
        {
            boosterInfo = "+" + RebornLocalization.Get("ACTIVE_XP_BOOSTER_INFO", ((activeBoosterConsumableDefinition.value - 1) * 100).ToString());
        }
        else if (currentBooster.consumableDef.boosterType == BoosterType.TRAINING)
        {
            boosterInfo = RebornLocalization.Get("ACTIVE_TRAINING_BOOSTER_INFO");
        }
        BoosterInfoText.text = boosterInfo;
        RebornLocalizationExt.ArabicFix(BoosterInfoText);

        IsOpen = true;
    }

    public void Close(bool isBoosterUse = false)
    {
        IsOpen = false;

        if (OnConflictWindowClosed != null)
            OnConflictWindowClosed(isBoosterUse);

        gameObject.SetActive(false);
    }

    public void UseBooster()
    {
        // Runs as a coroutine because the swap spans two frame ends, so this GameObject must be
        // active.
        StartCoroutine(ChangeBoosterCoroutine());
    }

    #endregion


    #region Protected methods

    protected IEnumerator ChangeBoosterCoroutine()
    {
        //Firstly, delete active booster object
        BoosterManager.Instance.DisableBooster(currentBooster);
        // Wait until the end of the frame so the disabled booster is gone before the selected one
        // is used.
        yield return new WaitForEndOfFrame();

        selectedBooter.UseConsumable();

        //Wait one frame to let the prefab instance create itself in BoosterManager
        yield return new WaitForEndOfFrame();
        Close(true);

    }

    protected string GetPendingTimeText(BoosterType boosterType)
    {
        string remainingTimeString = string.Empty;

        // Builds the text from days, hours, minutes and seconds, skipping zero parts and
        // zero-padding all but days. Example: 90061 seconds gives "1d 01h 01m 01s", and 3600 gives
        // "01h ". A time of zero or less returns an empty string.
        float remainingTime = BoosterManager.Instance.GetPendingTime(boosterType);
        if (remainingTime>0)
        {
            TimeSpan remainingTimeSpan = TimeSpan.FromSeconds(remainingTime);
            int dayDiff = remainingTimeSpan.Days;
            int hourDiff = remainingTimeSpan.Hours;

            if (dayDiff>0)
            {
                remainingTimeString = dayDiff + "d ";
            }

            if (hourDiff > 0)
            {
                if (hourDiff < 10)
                { //To format better the string
                    remainingTimeString += "0";
                }
                remainingTimeString += hourDiff + "h ";
            }

            if (remainingTimeSpan.Minutes > 0)
            {
                if (remainingTimeSpan.Minutes < 10)
                { //To format better the string
                    remainingTimeString += "0";
                }
                remainingTimeString += remainingTimeSpan.Minutes + "m ";
            }

            if (remainingTimeSpan.Seconds > 0)
            {
                if (remainingTimeSpan.Seconds < 10)
                { //To format better the string
                    remainingTimeString += "0";
                }
                remainingTimeString += remainingTimeSpan.Seconds + "s";
            }
        }

        return remainingTimeString;
    }

    #endregion
}
