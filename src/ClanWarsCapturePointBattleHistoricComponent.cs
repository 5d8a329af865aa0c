/*
 * Builds the attacker rows for a capture point's battle history. Initialize first destroys any
 * rows made by an earlier call. With no entries it shows the error text; otherwise it clones the
 * hidden row template once per entry under entriesFather and tracks each clone so the next call
 * can remove it. A private in-place score sort and a fixed five-entry sample list are also defined
 * here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Core;

public class ClanWarsCapturePointBattleHistoricComponent : MonoBehaviour {

    public Text error;
    public ClanWarsCapturePointAttackEntryComponent attackEntryTemplate;
    public Transform entriesFather;

    /// <summary>
    /// Clones made by the latest Initialize call. ClearAttackEntryTemplateList creates it on first
    /// use, so it stays null until the first Initialize.
    /// </summary>
    private List<ClanWarsCapturePointAttackEntryComponent> attackEntryTemplateList;

    public void Initialize(List<ClanWarDetails.WarAttackerEntry> _capturePointAttackEntries) {
        // Runs first so rows from an earlier call are destroyed before new ones are made, and
        // repeated calls never stack rows.
        ClearAttackEntryTemplateList();

        if (_capturePointAttackEntries != null && _capturePointAttackEntries.Count > 0) {
            error.gameObject.SetActive(false);
            entriesFather.gameObject.SetActive(true);

            List<ClanWarDetails.WarAttackerEntry> attackEntries = _capturePointAttackEntries;
            // The template itself stays hidden and only its clones are shown, so it never appears
            // as an extra row.
            attackEntryTemplate.gameObject.SetActive(false);
            for (int i = 0; i < attackEntries.Count; ++i) {
                ClanWarsCapturePointAttackEntryComponent entry = Instantiate(attackEntryTemplate);
                entry.transform.SetParent(entriesFather);
                // SetParent keeps the world transform by default, which can leave the clone at a
                // different scale under a scaled parent, so local scale is reset.
                entry.transform.localScale = Vector3.one;
                entry.gameObject.SetActive(true);
                // The index is the entry's position in the given list, so the caller's ordering
                // decides the row numbering.
                entry.Configure(i, attackEntries[i]);
                attackEntryTemplateList.Add(entry);
            }
        } else {
            error.gameObject.SetActive(true);
            entriesFather.gameObject.SetActive(false);
        }    
    }

    /// <summary>
    /// Sorts the given list in place, highest score first, by swapping whenever a later entry
    /// scores strictly higher, and returns that same list. For scores 4, 3, 5: at i=0 the 5 is
    /// swapped in, giving 5, 3, 4; at i=1 the 3 and 4 swap, giving 5, 4, 3. Equal scores are never
    /// swapped.
    /// </summary>
    private List<ClanWarDetails.WarAttackerEntry> OrderEntriesByScore(List<ClanWarDetails.WarAttackerEntry> _capturePointAttackEntries) {
        List<ClanWarDetails.WarAttackerEntry> result = new List<ClanWarDetails.WarAttackerEntry>();

        for (int i = 0; i < _capturePointAttackEntries.Count; ++i) {
            for (int j = i + 1; j < _capturePointAttackEntries.Count; ++j) {
                ClanWarDetails.WarAttackerEntry _attackEntryA = _capturePointAttackEntries[i];
                ClanWarDetails.WarAttackerEntry _attackEntryB = _capturePointAttackEntries[j];

                if (_attackEntryB.score > _attackEntryA.score) {
                    ClanWarDetails.WarAttackerEntry _oldEntry = _attackEntryA;

                    _capturePointAttackEntries[i] = _capturePointAttackEntries[j];
                    _capturePointAttackEntries[j] = _oldEntry;
                }
            }
        }

        result = _capturePointAttackEntries;

        return result;
    }

    /// <summary>
    /// Destroys the game objects of the tracked clones and empties the list, or creates the list on
    /// first use.
    /// </summary>
    private void ClearAttackEntryTemplateList() {
        if (attackEntryTemplateList == null) {
            attackEntryTemplateList = new List<ClanWarsCapturePointAttackEntryComponent>();
        } else {
            foreach (ClanWarsCapturePointAttackEntryComponent _entryTemplate in attackEntryTemplateList) {
                Destroy(_entryTemplate.gameObject);
            }
            attackEntryTemplateList.Clear();
        }
    }

    /// <summary>
    /// Returns five hand-filled entries with set names, scores and attack counts, not in score
    /// order.
    /// </summary>
    private List<ClanWarDetails.WarAttackerEntry> GetTestListOfAttackEntries() {
        List<ClanWarDetails.WarAttackerEntry> result = new List<ClanWarDetails.WarAttackerEntry>();
        ClanWarDetails.WarAttackerEntry _entryOne = new ClanWarDetails.WarAttackerEntry();

        _entryOne.attackCount = 3;
        _entryOne.name = "RIVEN";
        _entryOne.score = 4;
        _entryOne.id = "Andalusian Emirate gjgjgjgjgug";

        result.Add(_entryOne);

        ClanWarDetails.WarAttackerEntry _entryTwo = new ClanWarDetails.WarAttackerEntry();

        _entryTwo.attackCount = 1;
        _entryTwo.name = "MARLO";
        _entryTwo.score = 3;
        _entryTwo.id = "Valentia";

        result.Add(_entryTwo);

        ClanWarDetails.WarAttackerEntry _entryThree = new ClanWarDetails.WarAttackerEntry();

        _entryThree.attackCount = 2;
        _entryThree.name = "TOBEN";
        _entryThree.score = 5;
        _entryThree.id = "Andalusian Emirate gjgjgjgjgug";

        result.Add(_entryThree);

        ClanWarDetails.WarAttackerEntry _entryFour = new ClanWarDetails.WarAttackerEntry();

        _entryFour.attackCount = 5;
        _entryFour.name = "KESTO";
        _entryFour.score = 8;
        _entryFour.id = "Andalusian Emirate gjgjgjgjgug";

        result.Add(_entryFour);

        ClanWarDetails.WarAttackerEntry _entryFive = new ClanWarDetails.WarAttackerEntry();

        _entryFive.attackCount = 4;
        _entryFive.name = "DARIN";
        _entryFive.score = 6;
        _entryFive.id = "Valentia";

        result.Add(_entryFive);

        return result;
    }
}
