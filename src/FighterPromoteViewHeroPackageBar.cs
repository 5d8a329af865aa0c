/*
 * Draws a row of package segments for paid versus maximum, with a "paid/max" label. Refresh clears
 * old clones, colours a fixed first segment, then clones a template so the row holds max segments,
 * paid ones first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FighterPromoteViewHeroPackageBar : MonoBehaviour
{
    public Color levelReachv1;
    public Color levelReachv2;
    public Color levelNotReach;

    public GameObject template;

    public GameObject firsElement;

    public Text currentLevelText;

    /// <summary>
    /// Clones made by Refresh, destroyed by Clean.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();

    public void Refresh(int _payedPackage, int _maxPackage)
    {
        // Removes the previous call's clones so repeated refreshes don't stack segments.
        Clean();

        currentLevelText.text = string.Format("{0}/{1}", _payedPackage, _maxPackage);
        // Clones copy the template's active state, so it stays active while cloning and is hidden
        // at the end.
        template.gameObject.SetActive(true);

        if (_payedPackage > 0)
        {
            firsElement.GetComponent<GradientV2>().vertex1 = levelReachv1;
            firsElement.GetComponent<GradientV2>().vertex2 = levelReachv2;
            firsElement.SetActive(false);

            firsElement.SetActive(true);
        }
        else
        {
            firsElement.GetComponent<GradientV2>().vertex1 = levelNotReach;
            firsElement.GetComponent<GradientV2>().vertex2 = levelNotReach;
            firsElement.SetActive(false);
            firsElement.SetActive(true);
        }

        // Starts at 1 because the first element already counts as one paid segment.
        for(int i = 1; i < _payedPackage; i++)
        {
            var bar = Instantiate(template);
            bar.transform.SetParent(template.gameObject.transform.parent, false);

            bar.GetComponent<GradientV2>().vertex1 = levelReachv1;
            bar.GetComponent<GradientV2>().vertex2 = levelReachv2;

            garbage.Add(bar);
        }

        if (_payedPackage > 0)
        {
            // Counts the first element so the row totals max: paid 3, max 5 gives first plus 2
            // reached, then 2 not reached.
            _payedPackage--;
        }

        for (int i = 1; i < _maxPackage - _payedPackage; i++)
        {
            var bar = Instantiate(template);
            bar.transform.SetParent(template.gameObject.transform.parent, false);
            bar.GetComponent<GradientV2>().vertex1 = levelNotReach;
            bar.GetComponent<GradientV2>().vertex2 = levelNotReach;

            garbage.Add(bar);
        }

        template.gameObject.SetActive(false);
    }

    public void Clean()
    {
        for(int i = 0; i < garbage.Count; i++)
        {
            Destroy(garbage[i]);
        }

        garbage.Clear();
    }
}
