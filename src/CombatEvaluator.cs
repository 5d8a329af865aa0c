/*
 * Runs a series of automated combats and tallies their outcomes. One instance persists across
 * scene loads and waits for each combat manager to finish initializing. It then spawns the
 * configured player fighters and starts the fight after a delay. When the results state is
 * entered, it counts a player or enemy win. Until numberOfMatches results have been counted, it
 * asks GameFSM to retry the combat.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;
using UnityEngine.SceneManagement;

public class CombatEvaluator : MonoBehaviour
{
    [SerializeField]
    private FighterInput[] playerPresets;
    private int playerWins;
    private int enemyWins;
    private CombatManager combatManager;

    /// <summary>
    /// A second copy finds the existing instance by name and destroys itself, so the win counters
    /// live on the single instance that is kept.
    /// </summary>
    private void Start ()
    {
        //ONLY ONE SPAWNED PER APP EXECUTION. KEEPS ITSELF ALIVE WHEN SCENE RESTARTS
        if (GameObject.Find("CombatEvaluatorInstance"))
        {
            Destroy (gameObject);
            return;
        } else
        {
            gameObject.name = "CombatEvaluatorInstance";
            DontDestroyOnLoad (gameObject);
        }
    }

    private void Initialize ()
    {
        this.combatManager = CombatManager.Instance;
        this.combatManager.Fsm.OnStateChange += CombatManager_Instance_Fsm_OnStateChange;
        this.combatManager.defaultTimeScale = 10f;
        //INSTANTIATE PLAYER FIGHTERS
        if (playerPresets != null && playerPresets.Length > 0)
        {
            // Counts completed spawn callbacks, and the combat starts only after every preset has
            // reported back. If one callback never fires, the combat is never started.
            int counter = 0;
            foreach (FighterInput fi in playerPresets)
            {
                var fd = FighterManager.Instance.GenerateAIFighterData(fi.type, this.combatManager.MatchSnapshot.lootMetaLevel, fi.power, false, 1f, fi.fighterPreset);
                CombatManager.Instance.AddPlayerFighterManually(fd, fi.position, Quaternion.LookRotation(fi.lookDirection), true, (af) => {
                    counter++;
                    if (counter == playerPresets.Length)
                    {
                        StartCoroutine(DelayedCombatStart());
                    }
                });
            }
        } else
        {
            StartCoroutine(DelayedCombatStart());
        }
        Destroy(GameObject.Find("BravoShop(Clone)"));
    }

    private void Update ()
    {
        // Waits for each combat the game sets up: its match and fighters are in place once it is initialized.
        if (this.combatManager == null && CombatManager.Instance != null && CombatManager.Instance.Initialized)
        {
            Initialize ();
        }
    }

    private IEnumerator DelayedCombatStart()
    {
        yield return new WaitForSeconds (3f);
        this.combatManager.StartCombat();
    }

    private void CombatManager_Instance_Fsm_OnStateChange (FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if (_newState == this.combatManager.shwoingResultsState)
        {
            bool playerWon = this.combatManager.shwoingResultsState.HasWon();
            if (playerWon)
            {
                playerWins++;
            } else
            {
                enemyWins++;
            }
            // Unsubscribing here keeps one combat's results from being counted twice, and each
            // Initialize subscribes again.
            this.combatManager.Fsm.OnStateChange -= CombatManager_Instance_Fsm_OnStateChange;
            // Example with numberOfMatches 10: after 6 wins and 3 losses, 9 < 10, so another
            // combat is requested. After the tenth result no retry happens.
            if (this.numberOfMatches > playerWins + enemyWins)
            {
                GameFSM.Instance.RetryCombatOnlyForDevelopment();
            }
        }
    }
    public int numberOfMatches = 10;



    [System.Serializable]
    private class FighterInput
    {
        public FighterTypes type;
        public Vector3 position = Vector3.zero;
        public Vector3 lookDirection = Vector3.zero;
        public int power;
        public FighterPresetSO fighterPreset;
    }
}
