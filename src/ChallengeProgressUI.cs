using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using static GameProgress;
using DG.Tweening;
using System.Collections.Generic;


public class ChallengeProgressUI : MonoBehaviour {


	#region PUBLIC MEMBERS

	public Image helmetIconTemplate;
	public GameObject helmetTravelParticles;
	public GameObject helmetHitParticles;
	public GameObject helmetHitChallengeParticles;
	public AudioClip challengeWonHelmetHit;
	public AudioClip newChallengeHelmetHit;

	public RectTransform challengeModelAnchor;

	#endregion

	#region PRIVATE MEMBERS

	private Image[] helmetsIcons;
	private Color originalIconsColor;
	/// <summary>
	/// Counts the number of enabled icons within the helmetsIcons collection.
	/// </summary>
	private int enabledIconsCounter;
	/// <summary>
	/// The trail weapon, when travelling, it applies a visual effect over it.
	/// </summary>
	private TrailRenderer helmetTrail;

	private bool isSetup;

	#endregion

	#region MONOBEHAVIOUR METHODS

	private void Awake() {
		originalIconsColor = helmetIconTemplate.color;

		ParticleSystemManager.Instance.CacheParticleSystem(helmetHitParticles, false);
		ParticleSystemManager.Instance.CacheParticleSystem(helmetHitChallengeParticles, false);
	}

	#endregion

	#region PUBLIC METHODS

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	/// <param name="_maxIcons">Max icons.</param>
	/// <param name="_enabledIcons">Enabled icons.</param>
	public void Initialize(int _maxIcons, int _enabledIcons)
	{
		// Store the number of enabled icons
		enabledIconsCounter = _enabledIcons;

		// If not already initialized, create the buffer with the enabled icons
		if(!isSetup)
		{
			// The icon array is allocated only once; later calls with a different _maxIcons keep
			// the first size.
			helmetsIcons = new Image[_maxIcons];
		}

		// Must run after the array exists, since it reads helmetsIcons.Length.
		CheckSize();

		if(!isSetup)
		{
			// The template is enabled only while cloning so the clones start active, then hidden
			// again.
			helmetIconTemplate.gameObject.SetActive(true);
			for (int i = 0, l = _maxIcons; i < l; i++)
			{
				Image newIcon = Object.Instantiate(helmetIconTemplate, helmetIconTemplate.transform.parent);
				helmetsIcons[i] = newIcon;
			}
			helmetIconTemplate.gameObject.SetActive(false);

			isSetup = true;
		}

		ConfigureIcons(enabledIconsCounter);
	}

	/// <summary>
	/// Configures the icons.
	/// </summary>
	/// <param name="_quantity">Quantity.</param>
	private void ConfigureIcons(int _quantity)
	{
		// Show only the amount of enabled icons
		for (int i = 0, l = helmetsIcons.Length; i < l; i++)
		{
			// The first _quantity icons are white; the rest keep the template color.
			if(i < _quantity)
			{
				helmetsIcons[i].color = Color.white;
			}
			else
			{
				helmetsIcons[i].color = originalIconsColor;
			}
		}
	}

	/// <summary>
	/// Increases the counter, which displays a visible icon. It applies a fancy transition between icons by travelling an icon to it.
	/// </summary>
	/// <returns>The progress.</returns>
	/// <param name="_animationEndCallback">Animation end callback.</param>
	public void IncreaseProgress(System.Action _animationEndCallback, Vector3 _challengePosition)
	{
		// Increase the counter to enable the next icon
		enabledIconsCounter++;

		// A counter past the array length is clamped and the animation is skipped, but the
		// callback still runs.
		bool fine = CheckSize();

		// Otherwise, an error happened thus skip the animation
		if(!fine)
		{
			_animationEndCallback();
			return;
		}

		// Create a clone of the helmet that will travel
		Image helmetCopy = CreateHelmetCopyForTravelingAnimation();
		helmetCopy.transform.localPosition = GetHelmetLocalPositionOverChallengeIn3DWorld(helmetCopy, _challengePosition);

		// Clear in case there is an fading animation
		helmetTrail.Clear();
		// The trail is enabled after a short delay so it does not draw a streak from the copy's
		// old position.
		StartCoroutine(DelayedTrailEnable());

		// Sequence
		var sequence = DOTween.Sequence();

		// Intro helmet (When created):
		
		// Start with a little bounce of the scaleX
		var targetScaleX = helmetCopy.transform.localScale;

		// Reverse the scale in the X axis because DoTween messes with the sign of the values
		targetScaleX.x *= -1;
			
		// Tween the value with DotTween logic
		Tween scaleTween = DOTween.To(
			() => helmetCopy.transform.localScale,
			(Vector3 x) => helmetCopy.transform.localScale = x,
			targetScaleX, 0.17f)
			.SetEase (Ease.Linear)
			.SetLoops (2, LoopType.Yoyo);
		// Add the tween to the previous sequence
		sequence.Append (scaleTween);

		// Move up some units
		float time = 0.3f;
		// Moves 200 local units up while the flip plays.
		Vector3 targetPosition = helmetCopy.transform.localPosition + Vector3.up * 200;
		Tween moveUpTween = DOTween.To(
			()=> helmetCopy.transform.localPosition,
			(Vector3 x) => helmetCopy.transform.localPosition = x,
			targetPosition,
			time).SetEase(Ease.OutCirc);

		// Join both movements
		sequence.Join (moveUpTween);

		// Wait a little bit to have time to think
		sequence.AppendInterval (0.2f);

		// Second tween, Go to the next icon position:

		time = 0.5f;
		// Counter already incremented, so counter 3 targets icon index 2.
		targetPosition = helmetsIcons[enabledIconsCounter-1].transform.position;
		Tween moveToNextIconTween = DOTween.To(
			()=> helmetCopy.transform.position,
			(Vector3 x) => helmetCopy.transform.position = x,
			targetPosition,
			time).SetEase(Ease.InSine);

		// Append the tween to the sequence
		sequence.Append (moveToNextIconTween);

		// When completted, destroy the copy and enable the expected icon
		sequence.InsertCallback (
			sequence.Duration(), 
			delegate {
				SoundManager.Instance.Play2DSound(challengeWonHelmetHit, SoundManager.SoundMangerAudiomixers.HUD);

				// Play fancy visual effect, kind of a rebound
				ParticleSystemManager.Instance.Play(helmetHitParticles, helmetCopy.transform.position);
			});

		// Start result icon effect
		// Add a little bounce with the scale
		time = 0.14f;
		// Grows to 1.5 times the scale and back over 0.28 s.
		Tween scaleBounceTween = DOTween.To(
			() => helmetCopy.transform.localScale,
			(Vector3 x) =>  helmetCopy.transform.localScale = x,
			helmetCopy.transform.localScale * 1.5f,
			time)
			.SetLoops(2, LoopType.Yoyo);

		// Add the tween to the previous sequence
		sequence.Append(scaleBounceTween);

		// Upon completition fire the callback
		sequence.OnComplete(delegate {
			_animationEndCallback();

			// Ensure the icons have its expected color
			ConfigureIcons(enabledIconsCounter);

			// Kill/Destroy
			if (MapHud.Instance != null)
			{
				MapHud.Instance.DeregisterDestroyOnExit(helmetCopy.gameObject);
			}
			Destroy(helmetCopy.gameObject);
		});

		// Play
		sequence.Play();
	}

	/// <summary>
	/// Resets the visual aspect of the <see cref="ChallengeProgressUI"/> with a nice animation.
	/// </summary>
	/// <param name="_cameraAnimationTime">Camera animation time.</param>
	/// <param name="_animationEndCallback">Animation end callback.</param>
	public void ResetProgress(RandomMapMission _randomMapMission, float _cameraAnimationTime, System.Action _animationEndCallback)
	{
		StartCoroutine(ResetProgressCoroutine(_randomMapMission, _cameraAnimationTime, _animationEndCallback));
	}

	private IEnumerator ResetProgressCoroutine (RandomMapMission _randomMapMission, float _cameraAnimationTime, System.Action _animationEndCallback) {
		// Wait for the camera to move
		yield return new WaitForSeconds(_cameraAnimationTime);

		// Don't show animations if whole scene is also closing.
		if (GameFSM.Instance.IsExitting)
		{
			yield break;
		}

		// Sequence
		var newSequence = DOTween.Sequence();

		// Make useful list for animation
		var helmetCopies = new List<Image>();

		// Move differently all icons to the challenge
		Tween moveHelmetTween = null;

		// Walks from the last lit icon down to index 0, so icons fly back newest first, 0.2 s
		// each.
		for (int i = enabledIconsCounter - 1; i >= 0; i--)
		{
			// Icon in question
			Image icon = helmetsIcons[i];

			// Create a copy out of the icon
			Image helmetCopy = CreateHelmetCopyForTravelingAnimation();
			helmetCopies.Add(helmetCopy);

			// Calculate the real helmet position on 3D world usina a couple of cameras
			Vector3 targetPosition = GetHelmetLocalPositionOverChallengeIn3DWorld(helmetCopy, _randomMapMission.transform.position);

			// Prepare the copy position
			helmetCopy.transform.position = icon.transform.position;

			// Move them to the mission
			float time = 0.2f;
			moveHelmetTween = DOTween.To(
				() => helmetCopy.transform.position,
				(Vector3 x) => helmetCopy.transform.position = x,
				targetPosition,
				time)
				.SetEase (Ease.InSine);

			// Fun may start
			moveHelmetTween.OnStart(delegate {
				// Stop showing the icon in question
				icon.color = originalIconsColor;

				// Play fancy visual effect, kind of a rebound
				ParticleSystemManager.Instance.Emit(helmetHitParticles, icon.transform.position);
			});

			// Upon completition destoy the copy
			moveHelmetTween.OnComplete(delegate {
				var particleLifetime = helmetHitParticles.GetComponent<ParticleSystem>().main.startLifetime;

				// Destroy the copy after the particles have emited
				Destroy(helmetCopy.gameObject, particleLifetime.constant);

				// Emit effects to notify the player that the icons has been Reborn.
				ParticleSystemManager.Instance.Emit(helmetHitParticles, targetPosition);
				ParticleSystemManager.Instance.Play(helmetHitChallengeParticles, _randomMapMission.transform.position);

				// Emit sound
				SoundManager.Instance.Play2DSound(newChallengeHelmetHit, SoundManager.SoundMangerAudiomixers.HUD);

				// Fade out the helmet cop
				DOTween.ToAlpha(
					()=> helmetCopy.color, 
					(x)=> helmetCopy.color = x,
					0, 0.15f);
			});

			newSequence.Append(moveHelmetTween);
		}

		newSequence.AppendInterval(0.2f);
		newSequence.Play();

		// The callback is attached after Play; this still works because the sequence only starts
		// on a later update.
		newSequence.OnComplete(delegate {
			_animationEndCallback();

			// Destroy inner copies allocated
			foreach (var copy in helmetCopies)
			{
				if (copy == null)
				{
					continue;
				}

				Destroy(copy.gameObject);
			}
		});

		// Update real count
		enabledIconsCounter = 0;
	}

	#endregion

	#region PRIVATE METHODS

	private bool CheckSize()
	{
		// Indiciate how it was going
		bool succeded = true;


		// If trying to enabled an icon out of the expected scope, handle the failing behaviour
		if(enabledIconsCounter > helmetsIcons.Length)
		{
			// Clamps to the last index, one below the array length.
			enabledIconsCounter = helmetsIcons.Length - 1;
			succeded = false;
		}

		// Return result
		return succeded;
	}

	private Image CreateHelmetCopyForTravelingAnimation()
	{
		// Instantiate a copy for the entering animaction
		Image helmetCopy = Instantiate(helmetIconTemplate);
		helmetCopy.gameObject.SetActive(true);
		helmetCopy.color = Color.white;

		GameObject helmetParticlesCopy = Instantiate(helmetTravelParticles, helmetCopy.transform);
		helmetParticlesCopy.transform.localPosition = Vector3.zero + Vector3.forward * 0.2f;

		// Register the particle to bring cache object and avoid aliasing
		helmetTrail = helmetParticlesCopy.GetComponent<TrailRenderer>();

		// Deactivate trail by default (Must be done before in inspector, else repositioning issue on new battle)
		helmetTrail.autodestruct = false;

		// Register the object for destruction when returning to the hub
		if (MapHud.Instance != null)
		{
			MapHud.Instance.RegisterDestroyOnExit(helmetCopy.gameObject);
		}

		return helmetCopy;
	}

	/// <summary>
	/// Based on a given position over the 3D world, given a hud icon, it returns a local position over the 2D world (Hud world)
	/// </summary>
	/// <returns>The helmet local position over challenge in world.</returns>
	/// <param name="_helmet">Helmet.</param>
	/// <param name="_position">Position.</param>
	private Vector3 GetHelmetLocalPositionOverChallengeIn3DWorld(Image _helmet, Vector3 _position)
	{
		// Get the cameras
		Camera rtCamera = ScreenResolutionChanger.RtCamera;
		// Requires an object tagged HudCamera with a Canvas, otherwise this throws before the null
		// check.
		Camera hudCamera = GameObject.FindGameObjectWithTag("HudCamera").GetComponent<Canvas>().worldCamera;
		
		if (rtCamera == null || hudCamera == null)
		{
			// A missing camera places the copy at the origin instead of failing.
			return Vector3.zero;
		}

		// Prepare parent
		_helmet.transform.SetParent(hudCamera.transform.parent, false);
		
		// Calculate the real position	
		Vector3 screenPos = rtCamera.WorldToScreenPoint(_position);
		Vector3 localPosition = hudCamera.ScreenToWorldPoint(screenPos);
		// Z is flattened to 0 so the copy stays on the HUD plane.
		localPosition.z = 0;

		// Return local pos
		return localPosition;
	}

	/// <summary>
	/// Wait until the particles has been fully activated to fire particle aliasing.
	/// </summary>
	/// <returns>The trail enable.</returns>
	private IEnumerator DelayedTrailEnable()
	{
		yield return new WaitForSeconds(0.1f);

		if(helmetTrail != null)
		{
			helmetTrail.autodestruct = true;
		}
	}
	#endregion
 }
