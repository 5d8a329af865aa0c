using GladiatorManager.Enums;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for all mission buttons. It has information of the mission and set withing its visual.
/// </summary>
public abstract class AbstractMissionButton : MonoBehaviour {

	#region CONSTS + STATIC

	/// <summary>
	/// Event triggered when a mission button is clicked
	/// </summary>
	public static event System.Action<AbstractMissionButton> OnMissionButtonClicked;

	#endregion

	#region PUBLIC MEMBERS

	// define what someone should expect if it launches a mission based on this button
	public MatchTypes missionType;

	/// <summary>
	/// Set at runtime by Setup, hence hidden from the inspector.
	/// </summary>
	[HideInInspector]
	public MapMission mapMission;

	[HideInInspector]
	public SerializableLiveEvent liveEvent;

	[HideInInspector]
	public RebornButton btn;

	// audio
	public AudioClip showClip;
	public AudioClip hideClip;

	#endregion

	#region PRIVATE MEMBERS

	/// <summary>
	/// Captured in Awake so Setup can restore the prefab scale after instantiation.
	/// </summary>
	Vector3 localScale = Vector3.one;

	#endregion

	#region MONOBEHAVIOUR METHODS

	protected virtual void Awake() 
	{
		// Requires a RebornButton on the same object; without it Awake throws.
		btn = GetComponent<RebornButton>();
		btn.OnClickEvent += HandleOnClickEvent;

		// initial scale is needed to resize it afterwards
		localScale = transform.localScale;
	}

	private void OnEnable ()
	{
		GameFSM.SceneExit += GameFSM_SceneExit;
	}

	private void OnDisable ()
	{
		GameFSM.SceneExit -= GameFSM_SceneExit;
	}

	private void GameFSM_SceneExit ()
	{
		// Clears every subscriber of the static event on scene exit, so listeners from the leaving
		// scene are not called later.
		OnMissionButtonClicked = null;
	}

	#endregion

	#region PUBLIC METHODS

	public virtual bool Setup (MapMission _mission)
	{
		// Mission to launch when clicked
		mapMission = _mission;
		mapMission.uiBtn = this;

		// Common scene for all missions
		missionType = _mission.mission.type;

		// name the object for debugging reasons
		gameObject.name = string.Format("{0} ({1})"	, _mission.mission.GetName()
													, _mission.mission.type);

		// Keep the initial scale, as it is necessary in some cases, as don't know why exactly when instantiated has lost the scale and it goes to Vector.one
		transform.localScale = localScale;

		return true;
	}

	void HandleOnClickEvent (GameObject _source)
	{
		// avoid accidental clicks when exiting the scene
		if (!MapManager.Instance.IsIdle())
		{
			return;
		}

		if (OnMissionButtonClicked != null)
		{
			OnMissionButtonClicked(this);
		}
	}

	/// <summary>
	/// Toggle only activates; hiding (_toggle false) just plays the hide sound and leaves the
	/// object active.
	/// </summary>
	public void Toggle (bool _toggle, bool _animate = true, Transform _target = null, float _delay = 0f)
	{
		// delay
		_delay = _animate ? _delay : 0f;

		// set active ANSAP
		if (_toggle)
		{
			gameObject.SetActive(_toggle);
		}

		// Play audios
		if(_animate)
		{
			if (_toggle)
			{
				SoundManager.Instance.Play2DSound(showClip, SoundManager.SoundMangerAudiomixers.HUD);
			}
			else
			{
				SoundManager.Instance.Play2DSound(hideClip, SoundManager.SoundMangerAudiomixers.HUD);
			}
		}
	}

	#endregion
}
