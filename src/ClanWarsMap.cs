/*
 * Draws the clan war map from a graph of capture points. Initialize hands each graph capture point
 * to the visual chosen by its combat index and starts a delayed particle and sound cue where the
 * clan scored recently. It then refreshes the paths and the combat heat. While enabled, the
 * component listens for manager state changes and capture point changes, and refreshes the heat on
 * each one through the ClanWarsCombatHeat fetched in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Reborn.Sound;
using DG.Tweening;
using Reborn;

/// <summary>
/// Guarantees that the component Awake fetches with GetComponent exists on the same object.
/// </summary>
[RequireComponent(typeof(ClanWarsCombatHeat))]
public class ClanWarsMap : MonoBehaviour
{
	/// <summary>
	/// Seconds passed to GetLatestScoreAndConsume when deciding whether a capture point shows the
	/// recent score cue.
	/// </summary>
	const float SECONDS_TO_DISCARD_LATEST_SCORE_FEEDBACK = 600f;
	const float LATEST_SCORE_FEEDBACK_DELAY = 1f;

	/// Editor properties ///
	public string id;
	/// <summary>
	/// Indexed by each capture point's combat index rather than by its place in the graph array, so
	/// every combat index must be a valid index here.
	/// </summary>
	public ClanWarsCapturePointVisualBase[] visualCapturePoints;
	[SerializeField] ClanWarsCapturePointPath[] paths;
	public Material myClanFlagMaterial;
	public Material enemyFlagMaterial;

	// Cache
	ClanWarsGraph graph;
	[SerializeField] GameObject lastUserScoreParticles;
	ClanWarsCombatHeat clanWarCombatHeat;
	[SerializeField] AudioClip lastUserScoreSound;

	[SerializeField] AudioClip clanWarsMusic;

	/// <summary>
	/// Caches the score particles up front so that later Play calls in
	/// DelayedCapturePointScoreFeedback find them ready.
	/// </summary>
	void Awake()
	{
		// Initilice the gain rate particles
		ParticleSystemManager.Instance.CacheParticleSystem(lastUserScoreParticles);
		clanWarCombatHeat = GetComponent<ClanWarsCombatHeat>();
	}

	void OnEnable()
	{
		// Subscribing in OnEnable and removing in OnDisable keeps a disabled map from refreshing
		// the heat.
		ClanWarsManager.OnStateChange += ClanWarsManager_Instance_OnStateChange;
		ClanWarsManager.OnCapturePointChanged += ClanWarsManager_OnCapturePointChanged;
	}

	void OnDisable()
	{
		ClanWarsManager.OnStateChange -= ClanWarsManager_Instance_OnStateChange;
		ClanWarsManager.OnCapturePointChanged -= ClanWarsManager_OnCapturePointChanged;
	}

  public void Initialize(ClanWarsGraph _graph)
  {
  SoundManager.Instance.PlayMusic(clanWarsMusic);
  graph = _graph;

    // Initialize all the capture points and its subscription
    for (int i = 0; i < graph.clanWarsCapturePoints.Length; i++)
    {
      ClanWarsCapturePoint graphCapturePoint = graph.clanWarsCapturePoints[i];
      // The visual is picked by combat index, not by i: a graph point at i=0 with combatIndex 3
      // drives visualCapturePoints[3].
      int visualIndex = graphCapturePoint.MyTeamOptions.combatIndex;
      ClanWarsCapturePointVisualBase visualCapturePoint = visualCapturePoints[visualIndex];
      visualCapturePoint.RefreshVisual(graphCapturePoint, this);

      // Launch particles for Capture Point That your clan got points last minute
      int scoreToAmount = graphCapturePoint.GetLatestScoreAndConsume(SECONDS_TO_DISCARD_LATEST_SCORE_FEEDBACK);
      // Only a positive score starts the cue, and each qualifying point gets its own coroutine, so
      // several cues can fire together.
      if (scoreToAmount > 0)
      {
        StartCoroutine(DelayedCapturePointScoreFeedback(visualCapturePoint.transform.position));
      }
    }

    // Initialize the paths
    InitializePaths(paths);

    // HeatMap Initialization
    clanWarCombatHeat.Refresh(this);
  }

  // --- Paths --- //
  void InitializePaths(ClanWarsCapturePointPath[] _paths)
  {
    for (int i = 0; i < _paths.Length; i++)
    {
      _paths[i].Refresh();
    }
  }

  IEnumerator DelayedCapturePointScoreFeedback(Vector3 _position)
  {
    // Particles and sound start one second after Initialize, at the visual position captured when
    // the coroutine began.
    yield return new WaitForSeconds(LATEST_SCORE_FEEDBACK_DELAY);
    ParticleSystemManager.Instance.Play(lastUserScoreParticles, _position);
    SoundManager.Instance.Play2DSound(lastUserScoreSound, SoundManager.SoundMangerAudiomixers.Ui);
  }


	/// GraphManager Events ///
	void ClanWarsManager_Instance_OnStateChange(ClanWarState _oldState, ClanWarState _newState)
	{
    // HeatMap Refresh
    clanWarCombatHeat.Refresh(this);
	}

	/// <summary>
	/// Both handlers ignore their arguments and recompute the heat for the whole map.
	/// </summary>
	void ClanWarsManager_OnCapturePointChanged(ClanWarsCapturePoint _capturePoint)
	{
		// HeatMap Refresh
		clanWarCombatHeat.Refresh(this);
	}
}
