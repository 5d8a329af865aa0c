/*
 * Draws an item's forge level as a row of coloured segments, reached levels in the reached
 * gradient and the rest in the unreached colour. The first segment is the fixed firsElement, and
 * the rest are clones of template kept in garbage. Clean must run before the next Initialize, or
 * the old clones stay in the row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GFFForgeItemDetailBar : MonoBehaviour
{
    public Color levelReachv1;

    public Color levelReachv2;

    public Color levelNotReach;

    public GameObject firsElement;

    public GameObject template;

    public Text currentLevelText;
    public Text maxLevelText;

    public GameObject currentLevel;
    public GameObject maxLevel;

    List<GameObject> garbage = new List<GameObject>();




    /// <summary>
    /// Inside this method the local currentLevel hides the GameObject field of the same name. For
    /// example, level 3 of 5 gives the first segment plus 2 reached and 2 unreached clones.
    /// </summary>
    public void Initialize(EquipableItemData _item, EquipableItemPrefab _prefab)
    {
        int currentLevel = _item.GetForgeLevel(false);

        int maxLevel = _prefab.equipmentInfo.maxForgeLevel;
        // Receives the real level before a level of 0 is changed to 1 below.
        InitializeBasicInfo(currentLevel, maxLevel);
        template.gameObject.SetActive(true);

        if (currentLevel > 0)
        {
            firsElement.GetComponent<GradientV2>().vertex1 = levelReachv1;
            firsElement.GetComponent<GradientV2>().vertex2 = levelReachv2;
        }
        else
        {
            firsElement.GetComponent<GradientV2>().vertex1 = levelNotReach;
            firsElement.GetComponent<GradientV2>().vertex2 = levelNotReach;

            // Level 0 counts as one slot for the loops, so the unreached first element plus max-1
            // clones still gives max segments.
            currentLevel = 1;

        }



        for (int i = 0; i < currentLevel - 1; i++)
        {
            GameObject segment = Instantiate(template);
            segment.transform.SetParent(template.gameObject.transform.parent, false);
            segment.GetComponent<GradientV2>().vertex1 = levelReachv1;
            segment.GetComponent<GradientV2>().vertex2 = levelReachv2;
            garbage.Add(segment);
        }

        // When the level exceeds the max, this loop runs zero times.
        for (int i = 0; i < maxLevel - currentLevel; i++)
        {
            GameObject segment = Instantiate(template);
            segment.transform.SetParent(template.gameObject.transform.parent, false);
            segment.GetComponent<GradientV2>().vertex1 = levelNotReach;
            segment.GetComponent<GradientV2>().vertex2 = levelNotReach;
            garbage.Add(segment);
        }

        template.gameObject.SetActive(false);
    }

    public void InitializeBasicInfo(int _currentLevel, int _maxLevel)
    {
        // Below the max, the current/max numbers are shown; at or above it, only the max
        // indicator.
        if (_currentLevel < _maxLevel)
        {
            currentLevel.SetActive(true);
            maxLevel.SetActive(false);
            currentLevelText.text = _currentLevel.ToString();
            maxLevelText.text = _maxLevel.ToString();
        }
        else
        {
            currentLevel.SetActive(false);
            maxLevel.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys only the clones; firsElement and the template stay.
    /// </summary>
    public void Clean()
    {
        for (int i = 0; i < garbage.Count; i++)
        {
            Destroy(garbage[i]);
        }

        garbage.Clear();
    }
}
