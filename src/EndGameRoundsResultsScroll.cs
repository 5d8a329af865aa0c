/*
 * Builds one row per fighter from a template and chains their fade-ins into one sequence that
 * activates this object when it starts. Fighters on the user's side of the last round come first,
 * then the rest of the merged results. The template is active only while cloning, so the copies
 * start active.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndGameRoundsResultsScroll : MonoBehaviour
{
    public EndGameFighterInfoForRounds fighterInfoTemplate;

    public Sequence GetRoundFightersSequence(MatchResult _result)
    {
        var seq = DOTween.Sequence();

        seq.OnStart(() =>
        {
            gameObject.SetActive(true);
        });

        fighterInfoTemplate.gameObject.SetActive(true);

        // Entries are removed as they are placed, so the second loop covers only fighters absent
        // from the last-round dictionary.
        var allFighterResults = _result.GetMergeRoundsFighterResults(_result.matchSnapshot.playerInfo.id);
        var thumbnails = GetGeneratedFighterThumbnails();

        var lastRoundResults = _result.GetRoundResult(_result.roundResults.Count - 1);
        // Takes the winner or loser dictionary depending on whether the saved user id won the
        // final round.
        var myResultDictionary = lastRoundResults.IAmTheWinner(GameFSM.userSaveGame.GetUserInfo().GetUserId()) ? lastRoundResults.winnerFightersResults : lastRoundResults.loserFighterResults;

        foreach(var pair in myResultDictionary)
        {
            var fId = pair.Key;
            // Indexing requires each fighter id from the last round to exist in the merged
            // results, or it throws.
            var pairResult = allFighterResults[fId];
            allFighterResults.Remove(fId);
            GenerateFighterInfoForRound(seq, _result, pairResult, thumbnails);
        }

        foreach(var pair in allFighterResults)
        {
            GenerateFighterInfoForRound(seq, _result, pair.Value, thumbnails);
        }

        fighterInfoTemplate.gameObject.SetActive(false);

        return seq;
    }

    void GenerateFighterInfoForRound(Sequence _sequence, MatchResult _matchResult, MatchResult.FighterResult _fighterResult, Dictionary<string, Texture> _thumbnails)
    {
        // The clone goes under the template's parent so it joins the same layout.
        var fighterInfo = Instantiate(fighterInfoTemplate, fighterInfoTemplate.transform.parent);

        var fData = _matchResult.matchSnapshot.playerInfo.GetFighter(_fighterResult.fighterId);
        Sequence tween = fighterInfo.Initialize(_fighterResult, fData);
        // Appending makes the rows fade in one after another, in loop order.
        _sequence.Append(tween);
    }

    Dictionary<string, Texture> GetGeneratedFighterThumbnails()
    {
        Dictionary<string, Texture> _thumbnails = new Dictionary<string, Texture>();
        foreach (var data in CombatFighterInfo.CombatFighterInfos)
        {
            // Add throws if two entries share a key.
            _thumbnails.Add(data.Key, data.Value.fighterThumbnail.rawImg.texture);
        }
        return _thumbnails;
    }
}
