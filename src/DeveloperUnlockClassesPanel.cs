/*
 * Developer panel that shows gladiator class unlock groups and the saved hard-coin balance. It
 * lets the developer claim that balance as a pending reward. Button handlers are attached while
 * enabled. Open refreshes the savings label, shows the claim button only when there are savings,
 * and sets up one unlock widget per group. Claiming calls Open again, so the display matches the
 * new state.
 */
using GameDataEditor;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI; // So that we can access UI
using DarkTonic.MasterAudio;

public class DeveloperUnlockClassesPanel : MonoBehaviour {

    //INSPECTOR SETTINGS

    // Serializable Fields
    public FighterTypeUnlockSO fighterTypesUnlocks;
    public Text savingsQuantity; // Where to put the quantity
    public RebornButton close;
    public RebornButton getSavings;

    /// <summary>
    /// The list must have at least as many entries as fighterTypesUnlocks returns groups, because
    /// SetUnlockGladiatorsState indexes it by group position.
    /// </summary>
    public List<GladiatorUnlockedUI> unlocks = new List<GladiatorUnlockedUI>();

    public void OnEnable()
    {
        this.close.OnClickEvent += this.Close;
        this.getSavings.OnClickEvent += this.GetSavings;
    }

    public void OnDisable()
    {
        this.close.OnClickEvent -= this.Close;
        this.getSavings.OnClickEvent -= this.GetSavings;
    }

    public void Open()
    {
        this.gameObject.SetActive(true);
        // The claim button appears only for a positive balance; with 0 it is hidden.
        this.getSavings.gameObject.SetActive(HardCoinsSavingsController.Instance.GetSavings() > 0);
        this.savingsQuantity.text = HardCoinsSavingsController.Instance.GetSavings().ToString();

        this.SetUnlockGladiatorsState();
    }

    private void SetUnlockGladiatorsState()
    {
        var generalUnlockSO = fighterTypesUnlocks;
        var groups = generalUnlockSO.GetUnlocksGroups();

        for (var i = 0; i < groups.Length; i++)
        {
            // The widget at index i gets group i. Extra widgets beyond the group count are not
            // touched.
            unlocks[i].Initialize(generalUnlockSO, groups[i]);  
        }
    }

    public void Close(GameObject _source)
    {
        this.gameObject.SetActive(false);
    }

    public void GetSavings(GameObject _savings)
    {
        // The registry is read before the savings are consumed, so the stored reward reflects the
        // balance as it was before ConsumeTheHardCoinsSavings.
        var rewardRegistry = HardCoinsSavingsController.Instance.GetSavingsRegistry();
        HardCoinsSavingsController.Instance.ConsumeTheHardCoinsSavings();

        GameFSM.gameData.StorePendingReward(rewardRegistry);
        
        // Reopening updates the savings label and the button state after the claim.
        this.Open();
    }
}
