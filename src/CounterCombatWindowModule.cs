/*
 * Fills a combat window section with the round count and one counter row per fighter class
 * restriction, or shows an error when the player cannot play. Rows are cloned from
 * referenceFighterCounter into its own parent. The reference row and the all-classes counter stay
 * in place and are reused, and Close destroys every other sibling. There are two entry points: one
 * for a single mission, which reads rounds from the match's rounds combat mode, and one for a
 * chained-match stage, which stores the match and stage so rounds come from that stage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GladiatorManager.Enums;
using GladiatorManager.SO;

public class CounterCombatWindowModule : MonoBehaviour {
	public FighterQuantityCounter referenceFighterCounter;
	public FighterQuantityCounter fighterCounterForAll;

	[Separator]
	public Text errorMsg;
	public Text roundsText;
	public GameObject roundsNumberGameObject;
	public GameObject gladiatorsCountersGameObject;

	public GameObject roundsInfinite;

	private SerializableChainedMatch match;
	private int stageNumber;

	public void Initialize(BaseMatch _base, bool _canPlay)
	{
		if (_canPlay)
		{
			ConfiguereCountersForIndividualMission(_base);
		}
		else
		{
			ShowError();
		}
	}

	public void Initialize(SerializableChainedMatch _match, int _stageNumber, bool _canPlay, int _hqLevel)
	{
		if (_canPlay)
		{
			// These fields must be set before ConfigureCountersForSinglePlayerEvents, which reads
			// the round count from match.stages[stageNumber].
			stageNumber = _stageNumber;
			match = _match; 
			ConfigureCountersForSinglePlayerEvents (match.GetConfiguredMatch(stageNumber), _hqLevel);
		}
		else
		{
			ShowError();
		}
	}

	public void Close()
	{
		// Removes every clone made by ConfigureCounters and keeps the two permanent counters.
		// Without this call, configuring again adds new rows beside the old ones.
		foreach (Transform child in referenceFighterCounter.transform.parent)
		{
			if (child != referenceFighterCounter.transform && child != fighterCounterForAll.transform)
			{
				Destroy(child.gameObject);
			}
		}
	}

	private void ConfigureCountersForSinglePlayerEvents (BaseMatch _baseMatch, int _hqLevel)
	{
		// The round count comes from the stored stage at the HQ level passed in by the caller.
		int roundNumber = match.stages[stageNumber].GetRoundsCount(true, _hqLevel);
		ConfigureRounds(_baseMatch.mode, roundNumber);
		ConfigureCounters(_baseMatch);
	}

	private void ConfiguereCountersForIndividualMission(BaseMatch _baseMatch)
	{
		// roundNumber stays 0 unless the mode is ROUNDS and a RoundsCombatMode exists. Unlike the
		// chained path, this one uses the player's current HQ level.
		int roundNumber = 0;
		if (_baseMatch.mode == MatchMode.ROUNDS)
		{
			RoundsCombatMode mode = _baseMatch.GetCombatModeSO<RoundsCombatMode>();
			if (mode != null) {
				int hqLevel = GameFSM.gameData.GetHqLevel();
				roundNumber = mode.GetRoundsCount(true, hqLevel);
			}

		}

		ConfigureRounds(_baseMatch.mode, roundNumber);

		ConfigureCounters(_baseMatch);
	}

	private void ConfigureRounds(MatchMode _matchMode, int _roundNumber)
	{
		// The three round modes show the rounds block. ROUNDS_HORDE shows the infinite marker
		// instead of a number, while ROUNDS or ROUNDS_SURVIVAL with 5 rounds shows "5". Every
		// other mode hides the whole block.
		if (_matchMode == MatchMode.ROUNDS_HORDE || _matchMode == MatchMode.ROUNDS || _matchMode == MatchMode.ROUNDS_SURVIVAL)
		{
			roundsNumberGameObject.SetActive(true);
			if (_matchMode == MatchMode.ROUNDS_HORDE)
			{
				roundsText.gameObject.SetActive(false);
				roundsInfinite.SetActive(true);
			}
			else
			{
				roundsText.gameObject.SetActive(true);
				roundsInfinite.SetActive(false);
				roundsText.text = _roundNumber.ToString();
			}
		}
		else
		{
			roundsText.gameObject.SetActive(false);
			roundsInfinite.SetActive(false);
			roundsNumberGameObject.SetActive(false);
		}
	}

	private void ConfigureCounters(BaseMatch _baseMatch)
	{
		// Hides the error and re-shows the counters, undoing an earlier ShowError.
		errorMsg.gameObject.SetActive(false);

		gladiatorsCountersGameObject.gameObject.SetActive(true);
		// The reference row is made active before cloning so that the clones start active. It is
		// hidden again at the end.
		referenceFighterCounter.gameObject.SetActive(true);
		fighterCounterForAll.gameObject.SetActive(true);

		List<FighterQuantityCounter> rows = new List<FighterQuantityCounter>();

		bool existsAvailableCharacters = false;

		// Getting class restrictions from match in order to show each one in the window:
		foreach (FighterTypes fighterType in System.Enum.GetValues(typeof(FighterTypes)))
		{
			// Each FighterTypes value is checked, and a null restriction produces no row. ALL
			// fills the fixed all-classes counter. Other classes get a clone, and clones with a
			// quantity above 0 are moved to the front, ahead of the zero-quantity rows.
			FighterClassRestrictionsSV fighterClassRestriction = _baseMatch.GetFighterClassRestriction(fighterType, true);

			if (fighterClassRestriction != null)
			{
				if (fighterType == FighterTypes.ALL)
				{
					fighterCounterForAll.Initialize(fighterClassRestriction);
				}
				else if (fighterClassRestriction.quantity > 0)
				{
					existsAvailableCharacters = true;
					FighterQuantityCounter newRow = Instantiate(referenceFighterCounter);
					newRow.transform.SetParent(referenceFighterCounter.transform.parent, false);
					newRow.transform.SetAsFirstSibling();
					newRow.Initialize(fighterClassRestriction);
					rows.Add(newRow);
				}
				else
				{
					FighterQuantityCounter newRow = Instantiate(referenceFighterCounter);
					newRow.transform.SetParent(referenceFighterCounter.transform.parent, false);
					newRow.Initialize(fighterClassRestriction);
					rows.Add(newRow);
				}
			}
		}

		// When no row has a quantity above 0, all quantity texts are hidden.
		if (!existsAvailableCharacters)
		{
			//If there are no available characters, avoid paint quantity on the text (all of them will be 0)
			for (int i = 0; i < rows.Count; i++)
			{
				// Only the quantity text is hidden; the rows themselves stay visible.
				rows[i].quantityText.gameObject.SetActive(false);
			}
		}
		
		// This only empties the local list. The cloned rows remain in the hierarchy until Close.
		rows.Clear();

		// The all-classes counter goes above every class row, and the template is hidden so it
		// does not show as an extra row.
		fighterCounterForAll.transform.SetAsFirstSibling();
		referenceFighterCounter.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the counters and rounds block and shows the error. Rows cloned earlier stay in the
	/// hierarchy.
	/// </summary>
	public void ShowError()
	{
		gladiatorsCountersGameObject.gameObject.SetActive(false);
		roundsNumberGameObject.gameObject.SetActive(false);
		errorMsg.gameObject.SetActive(true);
	}
}
