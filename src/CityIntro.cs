/*
 * Plays a one-off camera fly-through with an intro sound, with gameplay camera control, the HUD
 * camera and the city FSM switched off until the path animator reports the end. The finish handler
 * turns all three back on, destroys this object and then runs the stored callback. Initialize
 * starts the sequence and sets the callback and camera component the handler uses.
 */
using UnityEngine;

public class CityIntro : MonoBehaviour
{
	public CameraPathAnimator cameraPathAnimator;

	public AudioClip introSound; 

	private CameraBehaviour cameraComponent;

	private System.Action callback;


	public void Initialize (System.Action _callback)
	{
		callback = _callback;
		cameraComponent = Camera.main.GetComponent<CameraBehaviour>();
		cameraComponent.ToggleCamera(false);
		CityHud.Instance.hudCamera.enabled = false;
		CityManager.Instance.Fsm.enabled = false;
		Transform cameraTransform = Camera.main.transform;
		cameraPathAnimator.animationObject = cameraTransform;
		cameraPathAnimator.AnimationFinishedEvent += CameraPathAnimator_AnimationFinishedEvent;
		cameraPathAnimator.Play();
		SoundManager.Instance.Play2DSound(introSound, SoundManager.SoundMangerAudiomixers.ingame);
	}

	private void CameraPathAnimator_AnimationFinishedEvent ()
	{
		cameraComponent.ToggleCamera(true);
		CityHud.Instance.hudCamera.enabled = true;
		CityManager.Instance.Fsm.enabled = true;
		Destroy(gameObject);
		callback.Invoke();
	}
}
