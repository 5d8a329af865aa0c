/*
 * Plays a scripted camera intro before a match. It saves the main camera's pose and field of view,
 * hides all fighters, and runs a chain of camera path animations whose custom events start
 * particles and show a logo. When the last path in the chain finishes, the screen fades to black
 * and the camera and fighters are restored out of sight. The screen then fades back in, and the
 * intro destroys its logo and itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zalrinix.Hexagons;

public class ScenarioIntro : MatchIntro
{
	public ParticleSystem[] particlesFX;
	public AudioClip flamesSound;
	public CameraPathAnimator cameraPathAnimator;
	public float cameraFov = 60f;

	public string logoName;
	public AudioClip logoSound;
    public float finalDelayBeforeFadein = 0.3f;
    public float fadeIntime = 0.2f;
	//---

	private float initiallCameraFov;
	private Vector3 initialCameraPosition;
	private Quaternion initialCameraRotation;
	private CameraFade cameraFade;

	private GameObject logo;

    /// <summary>
    /// Unhooks the handlers only from the animator cameraPathAnimator points to at this moment.
    /// </summary>
    void OnDisable()
    {
        cameraPathAnimator.AnimationFinishedEvent -= HandleAnimationFinishedEvent;
        cameraPathAnimator.AnimationCustomEvent -= HandleAnimationCustomEvent;
    }

	public override void InitializeIntro ()
	{
		base.InitializeIntro ();

		//initial setup
		var camera = Camera.main;
		cameraFade = camera.GetComponent<CameraFade>();
		initialCameraPosition = camera.transform.position;
		initialCameraRotation = camera.transform.rotation;
		initiallCameraFov = camera.fieldOfView;
		camera.fieldOfView = cameraFov;
		//---

		//path animation config---
		ConfigurePath(camera.transform, cameraPathAnimator);
		cameraPathAnimator.Play();
		//---

		//skin related logoassets---
		logo = Resources.Load<GameObject>("ArenaIntros/" + logoName);
		// The loaded prefab is replaced by its instance, which stays hidden until the LaunchLogo
		// event; parenting with worldPositionStays false keeps the prefab's local layout under the
		// HUD camera.
		logo = Instantiate(logo);
		logo.gameObject.SetActive(false);
		GameObject hudCamera = GameObject.FindGameObjectWithTag("HudCamera");
		if(hudCamera != null)
		{
			logo.transform.SetParent(hudCamera.transform, false);
		}
		
		//---

		//we disable fighters to avoid fighters UI
		var fighters = CombatManager.Instance.GetFighters();
		foreach(var fighter in fighters)
		{
			fighter.gameObject.SetActive(false);
		}
		//---

		//we start the intro
		Initialized();
	}

	void ConfigurePath(Transform anchor, CameraPathAnimator pathAnimator)
	{
		pathAnimator.animationObject = anchor;
		pathAnimator.AnimationCustomEvent += HandleAnimationCustomEvent;
		pathAnimator.AnimationFinishedEvent += HandleAnimationFinishedEvent;
	}

	/// <summary>
	/// When the finished path links to a next one, that path's animator becomes current and is
	/// bound to the main camera; otherwise the ending sequence starts.
	/// </summary>
	void HandleAnimationFinishedEvent ()
	{
		if(cameraPathAnimator.GetComponent<CameraPath>().nextPath != null)
		{
			cameraPathAnimator = cameraPathAnimator.GetComponent<CameraPath>().nextPath.GetComponent<CameraPathAnimator>();
			ConfigurePath(Camera.main.transform, cameraPathAnimator);
		}
		else
		{
			StartCoroutine(DelayedIntroEnds(finalDelayBeforeFadein, fadeIntime));
		}
	}

	
	/// <summary>
	/// With the defaults of 0.3 and 0.2 seconds, the fade to black starts 0.3 s after the last path
	/// ends and lasts 0.2 s. Restoring happens while the screen is black, and the fade back to
	/// clear takes 0.1 s.
	/// </summary>
	IEnumerator DelayedIntroEnds(float _delay, float _fadeInTime)
	{
		yield return new WaitForSeconds(_delay);
		cameraFade.StartFade(Color.black, _fadeInTime);

		yield return new WaitForSeconds(_fadeInTime);
		
		IntroEnds();
        cameraFade.StartFade(Color.clear, _fadeInTime / 2.0f);

        Destroy(logo.gameObject);
		Destroy(this.gameObject);
	}


	void HandleAnimationCustomEvent (string _eventName)
	{
		//we react to particle animation events
		if(_eventName == "Particles")
		{
			// The flames sound plays once for each particle system in the array, not once per
			// event.
			foreach(var particles in particlesFX)
			{
				particles.Play();

				SoundManager.Instance.Play2DSound(flamesSound);
			}
		}
		else if(_eventName == "LaunchLogo")
		{
			logo.gameObject.SetActive(true);
			SoundManager.Instance.Play2DSound(logoSound);
		}
		//---
	}

	/// <summary>
	/// Puts back exactly what InitializeIntro saved before the base class finishes the intro.
	/// </summary>
	protected override void IntroEnds ()
	{
		//we restore initial values
		var camera = Camera.main;
		camera.transform.position = initialCameraPosition;
		camera.transform.rotation = initialCameraRotation;
		camera.fieldOfView = initiallCameraFov;
		//---

		//we restore fighters
		var fighters = CombatManager.Instance.GetFighters();
		foreach(var fighter in fighters)
		{
			fighter.gameObject.SetActive(true);
		}
		//---

		base.IntroEnds ();
	}
}
