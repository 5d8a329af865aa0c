/*
 * Fills the clan orb storage panel. For each of the four orb colours it reads the count from the
 * resource manager, sizes that colour's bar in proportion to the clan building's capacity, and
 * shows the count. It then writes the combined total against capacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClansWindowOrbContentGeneralBarAndResources : MonoBehaviour
{
    public LayoutElement blueOrbs;
    public LayoutElement pinkOrbs;
    public LayoutElement greenOrbs;
    public LayoutElement orangeOrbs;

    public Text storage;

    public Text greenText;
    public Text blueText;
    public Text pinkText;
    public Text orangeText;

    public void Initialize()
    {
        float maxSize;

        ClanBuilding clan = (CityManager.Instance.FindBuilding(UniqueBuildingTypes.CLAN) as ClanBuilding);
        int maxCapacity = clan.GetMaxCapacity();

        // The parent's sizeDelta.x is used as the full bar width for all four bars.
        maxSize = blueOrbs.transform.parent.GetComponent<RectTransform>().sizeDelta.x;

        #region BLUE ORBS
        int blueOrbsCount = GFFResourcesManager.Instance.GetResource(ResourceTypes.CLAN_BLUE_ORB, true);
        // The width is the full width scaled by count over capacity; with a 400-unit parent, 250
        // orbs and capacity 1000, the bar is 100 units. Counts above capacity are not clamped and
        // give a bar wider than the parent.
        blueOrbs.preferredWidth = maxSize * ((float)blueOrbsCount / (float)maxCapacity);
        blueText.color = Color.white;
        blueText.text = blueOrbsCount.ToString();

        #endregion

        #region PINK ORBS
        int pinkOrbsCount = GFFResourcesManager.Instance.GetResource(ResourceTypes.CLAN_PINK_ORB, true);
        pinkOrbs.preferredWidth = maxSize * ((float)pinkOrbsCount / (float)maxCapacity);
        pinkText.color = Color.white;
        pinkText.text = pinkOrbsCount.ToString();

        #endregion

        #region ORANGE ORBS
        int orangeOrbsCount = GFFResourcesManager.Instance.GetResource(ResourceTypes.CLAN_ORANGE_ORB, true);
        orangeOrbs.preferredWidth = maxSize * ((float)orangeOrbsCount / (float)maxCapacity);
        orangeText.color = Color.white;
        orangeText.text = orangeOrbsCount.ToString();

        #endregion

        #region GREEN ORBS
        int greenOrbsCount = GFFResourcesManager.Instance.GetResource(ResourceTypes.CLAN_GREEN_ORB, true);
        greenOrbs.preferredWidth = maxSize * ((float)greenOrbsCount / (float)maxCapacity);
        greenText.color = Color.white;
        greenText.text = greenOrbsCount.ToString();

        #endregion

        // Shows the sum of all four counts over capacity; for example, 300 + 250 + 100 + 50 with
        // capacity 1000 gives "700/1000".
        storage.text = string.Format("{0}/{1}",
                greenOrbsCount + blueOrbsCount + pinkOrbsCount + orangeOrbsCount,
                maxCapacity);
    }
}
