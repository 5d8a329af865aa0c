/*
 * Watches a multiplayer combat for lost connectivity and long absences. After a connection loss,
 * Update counts time and exits the combat once five seconds pass offline. Once combat has started,
 * resuming after a long enough pause exits with a time-out. When the enemy is human and the event
 * asks for it, a brief shield is added on that enemy at initialization and subtracted when the
 * combat exits to find the next match or with a win.
 */
using System;
using frontend.battle;
using frontend.battle.pvp;
using frontend.data;
using UnityEngine;

public class MultiplayerCombatModule : CombatModule
{
    private static readonly float   MAX_TIME_OFFLINE                = 5f;

    public int                      awayTimeToQuitPlayerAutomatically   = 600;

    private float                   offlineTimeCounter                  = 0f;
    private bool                    isOffline;

    private MultiplayerEvent        multiplayerEvent;

    private DateTime                dateTameWhenBackgound               = DateTime.MinValue;

    private bool                    m_combatStarted;

    void    Awake()
    {
        InternetConnectionChecker.OnInternetConnectionLost += InternetConnectionChecker_OnInternetConnectionLost;
        InternetConnectionChecker.OnInternetConnectionFound += InternetConnectionChecker_OnInternetConnectionFound;

        // CombatManager.Instance must exist by Awake, as the HUD's combat button is reached
        // through it.
        CombatManager.Instance.GetCombatHud().placeFightersState.toCombatButton.OnClickEvent    += ToCombatButton_OnClickEvent;
    }

    void    OnDestroy()
    {
        InternetConnectionChecker.OnInternetConnectionLost  -= InternetConnectionChecker_OnInternetConnectionLost;
        InternetConnectionChecker.OnInternetConnectionFound -= InternetConnectionChecker_OnInternetConnectionFound;

        if ( CombatManager.Instance != null )
        {
            CombatManager.Instance.GetCombatHud().placeFightersState.toCombatButton.OnClickEvent -= ToCombatButton_OnClickEvent;
        }
    }

    void    OnDisable()
    {
        if ( CombatManager.Instance != null )
        {
            CombatManager.Instance.OnExit   -= CombatManager_Instance_OnExit;
        }
    }

    void    Update()
    {
        if ( isOffline )
        {
            offlineTimeCounter  += Time.deltaTime;

            // Example: staying offline for 5 seconds of frames reaches MAX_TIME_OFFLINE and exits
            // with CONNECTION_LOST; reconnecting earlier resets the counter.
            if ( offlineTimeCounter >= MAX_TIME_OFFLINE )
            {
                combatManager.Exit( CombatManager.EXIT_REASON.CONNECTION_LOST );
            }
        }
    }

    override public void    Initialize( CombatManager _combatManager )
    {
        base.Initialize( _combatManager );

        multiplayerEvent    = _combatManager.BaseMatch as MultiplayerEvent;

        if ( CombatManager.Instance.MatchSnapshot.enemyInfo.isHuman && multiplayerEvent.briefShieldWhenEnemyPreviewed )
        {
            GFFOnlineManager.Instance.AddBriefShield( CombatManager.Instance.MatchSnapshot.enemyInfo.id );
            // The exit handler is hooked only in this case, so the shield is subtracted only when
            // it was added.
            CombatManager.Instance.OnExit   += CombatManager_Instance_OnExit;
        }
    }

    void    CombatManager_Instance_OnExit(CombatManager.EXIT_REASON _reason)
    {
        if ( _reason == CombatManager.EXIT_REASON.FIND_NEXT || _reason == CombatManager.EXIT_REASON.WIN )
        {
            if ( CombatManager.Instance.MatchSnapshot.enemyInfo.isHuman && multiplayerEvent.briefShieldWhenEnemyPreviewed )
            {
                GFFOnlineManager.Instance.SubtractShield( CombatManager.Instance.MatchSnapshot.enemyInfo.id, -1 );
            }
        }
    }

    void    InternetConnectionChecker_OnInternetConnectionLost()
    {
        isOffline           = true;
        offlineTimeCounter  = 0f;
    }

    void    InternetConnectionChecker_OnInternetConnectionFound()
    {
        isOffline               = false;
        offlineTimeCounter      = 0f;
    }

    void    OnApplicationPause( bool _paused )
    {
        // Pauses before the combat button started the fight are ignored.
        if ( !m_combatStarted )
            return;

        if ( !_paused )
        {
            // Example: with the default 600, resuming 601 server seconds after the pause exits
            // with TIME_OUT; 599 does nothing.
            if ( ( TimeManager.Instance.GetServerTime() - dateTameWhenBackgound).TotalSeconds >= awayTimeToQuitPlayerAutomatically )
            {
                combatManager.Exit( CombatManager.EXIT_REASON.TIME_OUT );
                // After this unhook, a later connection loss no longer starts the offline exit
                // timer.
                InternetConnectionChecker.OnInternetConnectionLost -= InternetConnectionChecker_OnInternetConnectionLost;
                GameFSM.gameData.SetMultiplayerTimeOut( 1 );
            }
        }
        else
        {
            dateTameWhenBackgound = TimeManager.Instance.GetServerTime();
        }
    }

    void    ToCombatButton_OnClickEvent( GameObject _source )
    {
        if ( !CombatManager.Instance.CanStartCombat() )
            return;

        // Only a press that CanStartCombat accepts marks the combat started and stamps a
        // server-time baseline.
        dateTameWhenBackgound = TimeManager.Instance.GetServerTime();

        m_combatStarted = true;
    }
}
