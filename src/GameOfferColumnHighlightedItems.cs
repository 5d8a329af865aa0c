/*
 * Shows the highlighted part of an offer: each guaranteed statue rarer than minRarity, plus an
 * optional gems entry. Initialize counts these entries to choose between two scroll containers. It
 * then clones statue views from a template into the chosen container and moves the shared gems
 * object into it. The cloned statues are remembered so Close can destroy them. Every statue shown
 * is also appended to the caller's list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOfferColumnHighlightedItems : MonoBehaviour
{
    [SerializeField] private Transform scroll3ItemsOrMore;
    [SerializeField] private Transform scroll2ItemsOrLess;
    [SerializeField] private GameOfferWindowHighlightedStatueCentralStatue statueTemplate;
    [SerializeField] private Text gemsQuantity;
    [SerializeField] private GameObject gemsPrefab;

    [SerializeField] Rarity minRarity;

    private Transform currentScroll;
    private int cont = 0;
    List<GameObject> garbage = new List<GameObject>();

    public void Initialize(ChestReward.ChestRewardInfo _offer, ref List<ChestReward.ItemOrLootTable> _alredyShow)
    {
        int totalItemsToShow = 0;
        // This count uses the same strict "greater than minRarity" test as InstatntiateStatues, so
        // a statue exactly at minRarity is neither counted nor shown.
        for (int i = 0; i < _offer.guaranteeStatues.Count; i++)
            if (_offer.guaranteeStatues[i].rarity > minRarity)
                totalItemsToShow++;

        // Gems count as one more entry whatever their amount.
        if (_offer.hardCoinsContent > 0)
            totalItemsToShow++;

        // With nothing to show, the whole column is hidden and no container is chosen.
        if (totalItemsToShow == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            // For example, two statues plus gems make 3 entries and use the larger scroll. One
            // statue plus gems make 2 entries and use the smaller one.
            if (totalItemsToShow > 2)
            {
                currentScroll = scroll3ItemsOrMore;
                scroll2ItemsOrLess.gameObject.SetActive(false);
                scroll3ItemsOrMore.gameObject.SetActive(true);
            }
            else
            {
                currentScroll = scroll2ItemsOrLess;
                scroll2ItemsOrLess.gameObject.SetActive(true);
                scroll3ItemsOrMore.gameObject.SetActive(false);
            }

            //// Create statue model
            InstatntiateStatues(_offer, _alredyShow);

            ////create pack 

            if (_offer.hardCoinsContent > 0)
            {
                gemsPrefab.SetActive(true);

                // The gems object is moved rather than cloned, so it is not added to garbage and
                // Close leaves it in place.
                gemsPrefab.transform.SetParent(currentScroll);
                gemsPrefab.transform.localScale = Vector3.one;
                gemsPrefab.transform.localPosition = Vector3.zero;

                // For example, 50 gems shows "+50".
                gemsQuantity.text = string.Format("+{0}", _offer.hardCoinsContent.ToString());
            }
            else
            {
                gemsPrefab.SetActive(false);
            }
        }
    }

    public void Close()
    {
        // This destroys only the statue clones made by InstatntiateStatues.
        for (int i = 0; i < garbage.Count; i++)
        {

            Destroy(garbage[i]);
        }
        garbage.Clear();
    }

    public void InstatntiateStatues(ChestReward.ChestRewardInfo _offer,List<ChestReward.ItemOrLootTable> _alredyShow)
    {
        // The template is switched on while cloning so the copies start active, then switched off
        // again at the end.
        statueTemplate.gameObject.SetActive(true);

        for (int i = 0; i < _offer.guaranteeStatues.Count; i++)
        {

            ChestReward.ItemOrLootTable item = _offer.guaranteeStatues[i];

            if (item.rarity > minRarity)
            {
                GameOfferWindowHighlightedStatueCentralStatue createdStatue = Instantiate(statueTemplate);

                createdStatue.transform.SetParent(currentScroll);
                createdStatue.transform.localScale = Vector3.one;
                createdStatue.transform.localPosition = Vector3.zero;


                createdStatue.Initialize(item);

                // The caller's list grows with each shown statue. Other columns can use it to tell
                // which statues have already appeared.
                _alredyShow.Add(_offer.guaranteeStatues[i]);

                cont++;
                garbage.Add(createdStatue.gameObject);
            }
        }

        statueTemplate.gameObject.SetActive(false);
    }
}
