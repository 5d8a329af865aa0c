/*
 * Draws a segmented progress bar: one clone of a template per allowed combat under this object,
 * with the played ones tinted. Clones are kept in a list and never destroyed here, so a second
 * Initialize appends another set while the tinting still indexes from the first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventDetailWindowSpecialEventModuleBar : MonoBehaviour
{
    public Color combatPlayed;

    public GameObject template;

    private List<GameObject> garbage = new List<GameObject>();

    public void Initialize(int _combatsPlayed, int _totalCombats)
    {
        for (int i = 0; i < _totalCombats; i++)
        {
            // The template is switched on only while cloning so each clone starts active while the
            // template itself stays hidden.
            template.SetActive(true);
            GameObject tempObject = Instantiate(template);
            tempObject.transform.SetParent(transform);
            // Reparenting can alter position and scale, so both are reset to put each clone at its
            // layout slot at normal size.
            tempObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            tempObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            template.SetActive(false);

            garbage.Add(tempObject.gameObject);
        }

        // Played combats are capped at the total, so e.g. 7 played of 5 tints all 5 segments and
        // none beyond them.
        if (_combatsPlayed > _totalCombats)
        {
            _combatsPlayed = _totalCombats;
        }

        for (int j = 0; j < _combatsPlayed; j++)
        {
            garbage[j].GetComponent<Image>().color = combatPlayed;
        }
    }
}
