using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using DG.Tweening;

using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// Class that handles loading and calls for entering and exiting from one scene to another.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    /// <summary>
    /// Assignable from outside
    /// </summary>
    /// 
    public delegate void SceneLoadedHandler();
    public static event SceneLoadedHandler OnSceneLoaded;
    public static event SceneLoadedHandler OnPreSceneLoaded;

    public static bool ScemeTransitionRunning { get; private set; }

    public static bool LoadingScene { get; private set; }

    /// <summary>
    /// Returns timeSinceLevelLoad since last scene load.
    /// </summary>
    public static float TimeSinceLastSceneLoad { get { return Time.unscaledTime - m_lastSceneLoad; } }

    /// <summary>
    /// Static list that maintains the next scene that needs to be loaded.
    /// </summary>
    private static LinkedList<string> nextScenes = new LinkedList<string>();

    /// <summary>
    /// Static bool that defines if we are doing an additive load or not.
    /// </summary>
    private static bool additiveLoad = false;

    /// <summary>
    /// Static bool set once Load has started loading the scenes in the list.
    /// </summary>
    private static bool scenesIterated = false;

    /// <summary>
    /// float updated each time a scene is loaded to save its timeSinceLevelLoad.
    /// </summary>
    private static float m_lastSceneLoad = 0.0f;

    // Logging
    private static Stopwatch stopwatch = new Stopwatch();

    /// <summary>
    /// Reference to the scene transition.
    /// </summary>
    private static SceneTransition sceneTransition;

    /// <summary>
    /// Static reference to the current scene loader.
    /// </summary>
    private static SceneLoader sceneLoader;

    /// <summary>
    /// Returns true if there's no transition running, false otherwise.
    /// </summary>
    public static bool CanLoad()
    {
        return !ScemeTransitionRunning;
    }

    public static string NextScene { get; private set; }

    /// <summary>
    /// Loads a scene using a transition.
    /// </summary>
    /// <param name="_nextLevel">Name of the scene to be loaded next.</param>
    /// <param name="_additive">If true the scene gets load additively. If false the current scene is unloaded first.</param>
    /// <param name="_transitionName">Optional parameter for the name of the transition.</param>
    /// <returns>Returns true if loading the scene has started, false otherwise.</returns>
    public static bool LoadScene(string _nextLevel, bool _additive = false,
                                    string _transitionName = null)
    {
        NextScene = _nextLevel;
        return LoadScene(new string[] { _nextLevel }, _additive, _transitionName);
    }

    /// <summary>
    /// Loads a scene using a transition.
    /// </summary>
    /// <param name="_nextLevels">Names of the scenes to be loaded next.</param>
    /// <param name="_additive">If true the scene gets load additively. If false the current scene is unloaded first.</param>
    /// <param name="_transitionName">Optional parameter for the name of the transition.</param>
    /// <returns>Returns true if loading the scene has started, false otherwise.</returns>
    public static bool LoadScene(string[] _nextLevels, bool _additive,
                                    string _transitionName = null)
    {
        // The load timestamp is taken before the busy check, so a rejected call still restarts
        // TimeSinceLastSceneLoad.
        m_lastSceneLoad = Time.unscaledTime;

        stopwatch.Start();

        // Every running tween is killed before the old scene goes away, including calls that are
        // then rejected below.
        DOTween.KillAll(false);
        DOTween.Clear();

        // While a transition runs, only additive requests are accepted; they are appended to the
        // pending list instead of starting a new process.
        if ( ScemeTransitionRunning && !_additive ) { return false; }

        // Start a new process
        if ( !ScemeTransitionRunning )
        {

            // Create the loading scene
            if ( sceneLoader == null )
            {
                // The loader object survives scene changes so the coroutines started on it keep
                // running across the load.
                sceneLoader = new GameObject("LoadingScene").AddComponent<SceneLoader>();
                DontDestroyOnLoad(sceneLoader.gameObject);
            }

            ScemeTransitionRunning = true;

            // Add the new scene to the list
            nextScenes.Clear();
            scenesIterated = false;

            foreach ( var scene in _nextLevels )
            {
                nextScenes.AddLast(scene);
            }

            // Keep the additive flag of the first scene
            additiveLoad = _additive;

            // If a transition already exists in the current scene, do not search for it externally
            {

                SceneTransition existingSceneTransition = FindObjectOfType<SceneTransition>();
                if ( null == existingSceneTransition )
                {
                    // Create the new scene transition
                    if ( _transitionName == null )
                    {
                        _transitionName = "DefaultTransition";
                    }
                    // The prefab is looked up under Resources/Transitions by name; if it is
                    // missing, the call returns false with ScemeTransitionRunning already set, so
                    // only ForceCanLoad allows another load.
                    GameObject transition = Instantiate(Resources.Load("Transitions/" + string.Format("{0}", _transitionName), typeof(GameObject))) as GameObject;

                    if ( null == transition )
                    {
                        return false;
                    }
                    sceneTransition = transition.GetComponent<SceneTransition>();

                    sceneTransition.transform.SetParent(sceneLoader.transform, false);
                }
                else
                {
                    sceneTransition = existingSceneTransition;
                }

                // Listen for the exit event
                if ( null != existingSceneTransition )
                {
                    // A transition already in the scene skips its enter animation and loading
                    // starts at once.
                    StartLoading();

                    DontDestroyOnLoad(sceneTransition);
                }
                else
                {
                    // A new transition plays its enter animation first and starts loading only
                    // when that finishes.
                    sceneTransition.Enter(StartLoading, _nextLevels);
                }

                if ( null == sceneTransition )
                {
                    return false;
                }
            }

        }
        else
        {
            // Scenes added here are queued if Load has not yet iterated the list, otherwise loaded directly.
            foreach ( var scene in _nextLevels )
            {
                if ( scenesIterated )
                {
                    SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
                }
                else
                {
                    nextScenes.AddLast(scene);
                }
            }
        }

        return true;
    }

    private static void StartLoading()
    {
        LoadingScene = true;
        sceneLoader.StartCoroutine(LoadingProcess());
    }

    private static IEnumerator LoadingProcess()
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;

        // Only unload the present scene if it's not the empty one
        if ( !additiveLoad )
        {

            DOTween.KillAll(false);
            DOTween.Clear();

            // Loading the "Empty" scene unloads the current one; this half of the progress bar
            // runs from 0 to 0.5.
            if ( SceneManager.GetActiveScene().name != "Empty" )
            {
                // Start loading empty level
                AsyncOperation unload = SceneManager.LoadSceneAsync("Empty");
                while ( !unload.isDone )
                {
                    sceneTransition.SetProgress(unload.progress * 0.5f);
                    yield return null;
                }
            }
        }

        // Load runs as its own coroutine on the loader object, after the unload has finished.
        sceneLoader.StartCoroutine(Load());
    }

    /// <summary>
    /// Loads from a scene to another. First loads the next scene and then puts the loaded scene as the active one.
    /// </summary>
    private static IEnumerator Load()
    {
        if ( OnPreSceneLoaded != null )
        {
            OnPreSceneLoaded();
        }

        AsyncOperation asyncOp = null;

        foreach ( var scene in nextScenes )
        {
            // Only the first scene uses the requested mode; every later scene is always additive.
            // A later entry with the same name as the first is also treated as the first.
            if ( scene == nextScenes.First.Value )
            {
                if ( additiveLoad )
                {
                    asyncOp = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
                }
                else
                {
                    asyncOp = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);
                }
            }
            else
            {
                asyncOp = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            }
        }

        scenesIterated = true;

        bool loadingDone = false;

        try
        {
            // With no scenes queued asyncOp stays null and loading counts as done at once.
            loadingDone = ( null != asyncOp && asyncOp.isDone ) || null == asyncOp;
        }
        catch
        {

        }
        // Only the last started operation is waited on; the second half of the progress bar runs
        // from 0.5 to 1.
        while ( !loadingDone )
        {
            // The timestamp keeps moving while loading so TimeSinceLastSceneLoad counts from when
            // loading ends.
            m_lastSceneLoad = Time.unscaledTime;

            yield return new WaitForEndOfFrame();

            try
            {
                loadingDone = ( null != asyncOp && asyncOp.isDone ) || null == asyncOp;
                if ( !loadingDone )
                {
                    sceneTransition.GetComponent<SceneTransition>().SetProgress(asyncOp.progress * 0.5f + 0.5f);
                }
            }
            catch
            {
            }

        }
        LoadingScene = false;

        SceneTransition sTransition = sceneTransition.GetComponent<SceneTransition>();
        sTransition.SetProgress(1.0f);

        // Silenciar SLO para que no se oyan sonidos 
        AudioListener hhmm = sceneTransition.GetComponent<AudioListener>();
        if ( null != hhmm )
        {
            hhmm.enabled = false;
        }

        // EndLoading runs only when the exit animation completes, so ScemeTransitionRunning stays
        // true until then while OnSceneLoaded fires right away.
        sTransition.Exit(EndLoading);

        m_lastSceneLoad = Time.unscaledTime;

        if ( OnSceneLoaded != null )
        {
            OnSceneLoaded();
        }

    }

    /// <summary>
    /// Simple method that fires some actions when the loading has ended.
    /// </summary>
    private static void EndLoading()
    {
        ScemeTransitionRunning = false;

        // Destroy the transition
        Destroy(sceneTransition.gameObject);

        sceneTransition = null;

        // The loader object is destroyed each time; the next LoadScene builds a new one because
        // Unity's null check treats the destroyed object as null.
        Destroy(sceneLoader.gameObject);

        long currTime = stopwatch.ElapsedMilliseconds;

        currTime = stopwatch.ElapsedMilliseconds;

        Resources.UnloadUnusedAssets();

        stopwatch.Stop();
        stopwatch.Reset();

        // Clearing the pending list last leaves it empty for the next process.
        nextScenes.Clear();
    }

    /// <summary>
    /// Emergency call to make sure that a new scene can be loaded. 
    /// </summary>
    public static void ForceCanLoad()
    {
        // Only the busy flag is cleared; the transition and loader objects are left as they are.
        ScemeTransitionRunning = false;
    }

}
