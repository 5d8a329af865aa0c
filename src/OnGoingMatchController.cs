/*
 * Saves the fighters of a match in progress when the app is paused, so a match left midway can be
 * handled later. InitializeOnGoingMatch arms tracking unless the match type or base match is in an
 * exception list. OnApplicationPause then stores the fighters and, for multiplayer matches, a fame
 * penalty. EndOnGoingMatch clears the stored data and marks the match finished.
 */
using GladiatorManager.Enums;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnGoingMatchController : MonoBehaviour
{
    public static OnGoingMatchController Instance { get; private set; }

    const int FAME_PENALTY = -45;

    private CombatManager combatManager;
    private bool isFinished;

    public List<MatchTypes> matchTypeExceptions = new List<MatchTypes>();
    public List<BaseMatch> concreteMatchsExceptions = new List<BaseMatch>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void InitializeOnGoingMatch(CombatManager _combatManager)
    {
        CombatSimulator localSimulator = CombatSimulator.Instance;
        // The snapshot comes from the static CombatManager instance, not from the parameter.
        MatchSnapshot matchSnapshot = CombatManager.Instance.MatchSnapshot;

        if (matchTypeExceptions.Contains(matchSnapshot.type))
        {
            return;
        }

        BaseMatch baseMatch = matchSnapshot.LoadBaseMatch<BaseMatch>();
        if (concreteMatchsExceptions.Contains(baseMatch))
        {
            return;
        }

        // Tracking is armed only by setting this field; excepted matches leave it as it was.
        combatManager = _combatManager;
    }

    private void OnQuit()
    {
        if (combatManager == null)
        {
            return;
        }
        int fameToRemove = 0;
        if (combatManager.BaseMatch.type == MatchTypes.MULTIPLAYER)
        {
            fameToRemove = FAME_PENALTY;
        }

        AbstractFighter[] initialFighters = combatManager.GetFighters(true, null, true, false);
        GameFSM.gameData.SetFightersForOnGoingMatch_PlayerPrefs(initialFighters, fameToRemove);
    }

    public void EndOnGoingMatch()
    {
        GameFSM.gameData.ClearFightersForOnGoingMatch();
        isFinished = true;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Unity calls this on both pause and resume and the flag is not checked, so the data is
        // stored each time until the match ends.
        if (!isFinished)
        {
            OnQuit();
        }
    }
}
