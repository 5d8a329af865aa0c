using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlchemistWindow : GFFWindow {
    /// <summary>
    /// Adds up the gold from all resource bars and limits the total to the free room in gold
    /// storage.
    /// </summary>
    [SerializeField]
    private RebornText m_goldTotal;
    [SerializeField]
    private RebornText m_goldTotalToSum;
    [SerializeField]
    private RebornButton m_convertButton;
    [SerializeField]
    private Color greenColor;

    [SerializeField]
    private List<AlchemistResourceBar> resources = new List<AlchemistResourceBar>();

    private Alchemist m_building;
    private int m_totalGold;
    private int m_currentGold;
    private int m_goldStorage;

    protected override void OnEnable() {
        base.OnEnable();
        for (int i = 0; i < resources.Count; ++i) {
            resources[i].OnCalculateGold += OnCalculateGold;
        }
        m_convertButton.OnClickEvent += OnClickConverButton;
    }

    protected override void OnDisable() {
        base.OnDisable();
        for (int i = 0; i < resources.Count; ++i) {
            resources[i].OnCalculateGold -= OnCalculateGold;
        }
        m_convertButton.OnClickEvent -= OnClickConverButton;
    }

    // We open the window and initialize the bars to fetch the individual values.
    // We set variables to show the already existing gold in game before the conversion
    public void Open(Building building) {
        base.Open();
        // The convert button stays hidden until the selection yields a positive amount of gold.
        m_convertButton.gameObject.SetActive(false);

        m_building = (Alchemist)building;

        for (int i = 0; i < resources.Count; ++i) {
            resources[i].Initialize(m_building);
        }

        m_currentGold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD, true);
        m_goldStorage = GFFResourcesManager.Instance.GetMaxCapacity(ResourceTypes.GOLD);

        m_goldTotalToSum.color = Color.white;
        m_goldTotalToSum.text = "0";
        m_goldTotal.text = string.Format("{0}/{1} {2}", m_currentGold.ToString(), m_goldStorage.ToString(), RebornLocalization.Get("ALCHEMIST_WINDOW_MAX"));
    }

    //CALLBACK FROM RESOURCEBAR
    // Main core of the logic. Here we calculate the new gold and check for errors.
    private void OnCalculateGold(AlchemistResourceBar resourcesBar) {
        int realGoldConversion = 0;
        // The free room in gold storage; for example 1000 capacity with 800 held leaves 200.
        int storageOverflow = m_goldStorage - m_currentGold;
        m_totalGold = 0;

        //Calculate the remaining gold and if we've hit storageOverflow reset the slider to the last value and calculate the new gold
        if (resourcesBar.GetCurrentValue() < resourcesBar.GetPreviousValue()) {
            for (int i = 0; i < resources.Count; ++i) {
                m_totalGold += resources[i].CalculateGoldChange(resources[i].GetCurrentValue());
                resources[i].SetNewValue();
            }
        }else {
            m_totalGold = 0;
            for (int i = 0; i < resources.Count; ++i) {
                realGoldConversion += resources[i].CalculateGoldChange(resources[i].GetPreviousValue());
                m_totalGold += resources[i].CalculateGoldChange(resources[i].GetPreviousValue());
            }

            // Even the saved values go over the free room, so every slider is put back to its
            // saved value.
            if (realGoldConversion > storageOverflow) {
                for (int i = 0; i < resources.Count; ++i) {
                    resources[i].SetPreviousValue();
                }
            } else {
                m_totalGold = 0;
                for (int i = 0; i < resources.Count; ++i) {
                    m_totalGold += resources[i].CalculateGoldChange(resources[i].GetCurrentValue());
                    resources[i].SetNewValue();
                }

                // The bar just moved takes the gold that is left after the other bars: with 200
                // free and the others giving 150, it gets 50.
                if (m_totalGold > storageOverflow) {
                    int remainingGold = 0;
                    for (int i = 0; i < resources.Count; ++i) {
                        if (resources[i] != resourcesBar) {
                            remainingGold += resources[i].CalculateGoldChange(resources[i].GetCurrentValue());
                        }
                    }
                    int goldToResources = storageOverflow - remainingGold;
                    // This passes a gold amount where slider units are expected, so the slider may
                    // not land exactly on the free room when the ratio is not 1.
                    resourcesBar.FillGoldWithResource(goldToResources);
                    // The displayed total is what the sliders actually give after the fill.
                    m_totalGold = remainingGold + resourcesBar.CalculateGoldChange(resourcesBar.GetCurrentValue());
                }
            }
        }

        //Update text and button visibility logic
        m_goldTotal.text = string.Format("{0}/{1} {2}", (m_currentGold + m_totalGold).ToString(), m_goldStorage.ToString(), RebornLocalization.Get("ALCHEMIST_WINDOW_MAX"));
        if (m_totalGold > 0) {
            m_convertButton.gameObject.SetActive(true);

            m_goldTotalToSum.color = greenColor;
            m_goldTotalToSum.text = string.Format("+{0}", m_totalGold.ToString());
        } else {
            m_convertButton.gameObject.SetActive(false);

            m_goldTotalToSum.color = Color.white;
            m_goldTotalToSum.text = string.Format("{0}", m_totalGold.ToString());
        }
    }

    private bool CheckStorageOverflow(int goldQuantity) {
        bool overflow = true;

        overflow = (m_currentGold + goldQuantity) >= m_goldStorage;

        return overflow;
    }

    // Final conversion where we remove resource from each bar and add the gold
    private void OnClickConverButton(GameObject source) {

        // Clamps once more so the gold added never passes storage capacity.
        if (m_currentGold + m_totalGold > m_goldStorage) {
            m_totalGold = m_goldStorage - m_currentGold;
        }

        GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, m_totalGold, m_goldTotalToSum.transform, false, true, true);
        EventTracker.Instance.AddResource(ResourceTypes.GOLD, m_totalGold, EventTracker.ResourcesEventsTypes.Alchemist, "Alchemist");

        for (int i = 0; i < resources.Count; ++i) {
            // Each bar's chosen resources are removed after the gold is added.
            resources[i].ConsumeSelectedQuantity();
        }

        // Reads the totals again so the next calculation starts from the new stored gold.
        m_currentGold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD, true);
        m_goldStorage = GFFResourcesManager.Instance.GetMaxCapacity(ResourceTypes.GOLD);
    }
}
