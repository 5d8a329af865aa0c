/*
 * Base component for a match intro that finds the camera anchor by the intro tag in
 * InitializeIntro. Subclasses call Initialized and IntroEnds to raise OnInitialized and
 * OnIntroEnds, and OnDestroy drops all subscribers to both events.
 */
using System;
using UnityEngine;

public class MatchIntro : MonoBehaviour
{
	public RuntimeAnimatorController cameraController;
	public bool startCombatWhenEnds;
	public bool AlreadyInitialized { get; private set; }

	public event Action OnIntroEnds;
	public event Action OnInitialized;

	protected Transform cameraAnchor;
	
	public virtual void InitializeIntro()
	{
		GameObject anchorObject = GameObject.FindGameObjectWithTag(CombatDebugCamera.INTRO_CAMERA_ANCHOR_NAME);
		
		// With no tagged object, cameraAnchor keeps whatever value it already had, which is null
		// unless it was set before.
		if(anchorObject == null)
		{
			return;
		}

		cameraAnchor = anchorObject.transform;
	}

	private void OnDestroy()
	{
		OnIntroEnds = null;
		OnInitialized = null;	
	}

	protected void Initialized()
	{
		// The flag is set before the event is raised, so handlers that read AlreadyInitialized see
		// true.
		AlreadyInitialized = true;
		if(OnInitialized != null)
			OnInitialized();
	}

	protected virtual void IntroEnds()
	{
		if(OnIntroEnds != null)
			OnIntroEnds();
	}
}
