using UnityEngine;
using GameSparks.Api.Messages;
using System;
using UnityEngine.SceneManagement;
#if UNITY_EDITOR
using UnityEditor;
#endif
public class SceneAndGameFSMStateChecker : MonoBehaviour
{

    const int MAX_ERRORS_ALLOWED = 5; // If we detected more errors than this numner, that means that we did not recover and have to restart the app
    int numberOfErrors = 0;

    void Awake()
    {
        InvokeRepeating("CheckSceneAndFSMState", 0, 1.0f);
    }
    
    void CheckSceneAndFSMState()
    {

        if( numberOfErrors >= MAX_ERRORS_ALLOWED ) // Looks like something went wrong and we were not able to recover, we will just restart the app
        {
            string sceneName = SceneManager.GetActiveScene().name;
            bool hasFsm = GameFSM.Instance != null && GameFSM.Instance.fsm != null;
            string currentState = hasFsm ? GameFSM.Instance.fsm.GetCurrentState().GetType().ToString() : "null"; 
            if (hasFsm)
                GameFSM.Instance.RestartGame();
            else
                SceneManager.LoadSceneAsync(GameFSM.FIRST_SCENE);
            GTDebug.Log(GTDebug.Context.SceneFSM, "Maximum number of errors allowed" + MAX_ERRORS_ALLOWED + 
                "reached. it is likely that something in the master code is causing the problem. " + 
                "Restating the app by calling RestartGame()", true );
            numberOfErrors = 0;
        }
        else // by default number of errors will allways be 0, but if there is a problem it can be incremented
        {
            string sceneName = SceneManager.GetActiveScene().name;
            if ( !IsSceneOKWithCurrentState(sceneName) )
            {
                numberOfErrors++;
                if( GameFSM.Instance != null && GameFSM.Instance.fsm != null)
                {
                    FSM.FSMState currentState = GameFSM.Instance.fsm.GetCurrentState();

                    GTDebug.Log(GTDebug.Context.SceneFSM, "Current Scene: " + sceneName + " does not fit with current FSM State: " + currentState.GetType().ToString() + ". Error count" + numberOfErrors,
                        true);
                }
                    
            }
            else
                numberOfErrors = 0;
        }
    }

    public bool IsSceneOKWithCurrentState(string _sceneName)
    {
        bool isOK = false;

        if (GameFSM.Instance == null || GameFSM.Instance.fsm == null )
            return isOK;

        FSM theFsm = GameFSM.Instance.fsm;
        FSM.FSMState currentState = GameFSM.Instance.fsm.GetCurrentState();

        if ( currentState == GameFSM.Instance.loadingState ||
            GameFSM.Instance.InitBoostrapRunning ||
            GFFOnlineManager.PerformingMaintenance ||
            currentState == GameFSM.Instance.multiplayerCombatHandshakeState ||
            currentState == GameFSM.Instance.restartState ||
            currentState == GameFSM.Instance.goToBackgroundState )
        {
             isOK = true;
        }
        else if (currentState == GameFSM.Instance.cityState)
        {
            isOK = _sceneName.Contains("City");
        }
        else if (currentState == GameFSM.Instance.mapState)
        {
            isOK = _sceneName.Contains("WorldMap");
        }
        else if (currentState == GameFSM.Instance.combatState)
        {
            isOK = _sceneName.Contains("Battle");
        }
        else if (currentState == GameFSM.Instance.clanWarsState )
        {
            isOK = _sceneName.Contains("ClanWarsMap");
        }
        else if (currentState == GameFSM.Instance.developerSceneState )
        {
            isOK = _sceneName.Contains("Developer");
        }
        else
        {
            isOK = true;
        }

        return isOK;
    }
}
