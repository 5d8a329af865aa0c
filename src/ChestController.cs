/*
 * Drives a chest through drop, idle, opening and reset. While enabled it listens to
 * ChestAnimationNotifier events and RebornButton clicks. A ground hit makes the chest openable, a
 * click opens it through Open when openAutomatically is set, and the open animation event shows
 * particles and raises OnChestOpened. In world-map mode Awake makes it openable at once and starts
 * the idle at a random point. IsAlreadyOpen blocks repeat opening until ResetChest.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class ChestController : MonoBehaviour
{
	public delegate void ChestEventHandler(ChestController _chest);

	public string openTriggerName = "Open";

	public string hitGroundAnimationName = "HitGround";

	public string idleAnimationName = "BeforeOpenIdle";

	public bool openAutomatically = true;

	public GameObject hitParticles;

	public GameObject openChestparticles;

	public AudioClip hitSound;

	public AudioClip openSound;

	public AudioClip idleSound;

	public ChestAnimationNotifier animationNotifier;

	public GameObject plane;

	public float delayAfterOpen = 0.3f;

	public bool worldMapMode;

	public SoundManager.SoundMangerAudiomixers mixerToOutputSound;

	public GameObject chestRenderer;

	public GameObject[] disableWhenOpen;

	public bool muteChestSound;

	private RebornButton button;

	public event ChestEventHandler OnChestOpened;

	public event ChestEventHandler OnChestCantBeOpened;

	public event ChestEventHandler OnChestCkicled;

	public event ChestEventHandler OnChestHitGround;

	public event ChestEventHandler OnChestShake;

	public bool IsAlreadyOpen
	{
		get;
		private set;
	}

	public bool IsOpening
	{
		get;
		private set;
	}

	public Animator Animator
	{
        get;
        private set;
	}

	public bool ReadyToBeOpened
	{
		get;
		private set;
	}

	private void Awake()
	{
        button = GetComponent<RebornButton>();
		if (plane != null)
		{
			plane.SetActive(false);
		}
		if (openChestparticles != null)
		{
			openChestparticles.SetActive(false);
		}
		Animator = GetComponentInChildren<Animator>();
		if (worldMapMode)
		{
			ReadyToBeOpened = true;
			if (Animator != null && !string.IsNullOrEmpty(idleAnimationName))
			{
				PlayIdleRandomly();
				Animator.SetBool("enableWait", true);
			}
		}
	}

	private void OnEnable()
	{
		// These subscriptions are mirrored in OnDisable; animationNotifier and the RebornButton
		// must both exist.
		animationNotifier.OnHitGround += HandleOnHit;
		animationNotifier.OnIdleMove += HandleOnIdleMove;
		animationNotifier.OnChestOpened += HandleOpenChestEvent;
		animationNotifier.OnChestShake += HandleChestShake;
		button.OnClickEvent += HandleOnClick;
	}

	private void OnDisable()
	{
		animationNotifier.OnHitGround -= HandleOnHit;
		animationNotifier.OnIdleMove -= HandleOnIdleMove;
		animationNotifier.OnChestOpened -= HandleOpenChestEvent;
        animationNotifier.OnChestShake -= HandleChestShake;
        button.OnClickEvent -= HandleOnClick;
    }

	private void HandleOnHit()
	{
		// The hit sound is skipped within 1.75 s of a scene load, but particles and readiness
		// still apply.
		if (!muteChestSound && SceneLoader.TimeSinceLastSceneLoad > 1.75f)
		{
			SoundManager.Instance.Play2DSound(hitSound, SoundManager.SoundMangerAudiomixers.GameSFX);
		}
		ParticleSystemManager.Instance.Emit(hitParticles, base.transform.position, force3DSound: true);
		ReadyToBeOpened = true;
		if (this.OnChestHitGround != null)
		{
			this.OnChestHitGround(this);
		}
	}

	private void HandleOnIdleMove()
	{
		if (!muteChestSound)
		{
			if (mixerToOutputSound == SoundManager.SoundMangerAudiomixers.GameSFX)
			{
				SoundManager.Instance.Play2DSound(idleSound, mixerToOutputSound);
			}
			else
			{
				SoundManager.Instance.Play3DSound(idleSound, base.transform.position, mixerToOutputSound);
			}
		}
	}

	public void HandleOnClick(GameObject _sender)
	{
		// Clicks before the chest is ready raise OnChestCantBeOpened; once it is open they are
		// ignored, and without an Animator nothing is raised.
		if (ReadyToBeOpened)
		{
			if (IsAlreadyOpen)
			{
				return;
			}
			if (Animator != null)
			{
				if (this.OnChestCkicled != null)
				{
					this.OnChestCkicled(this);
				}
				// With openAutomatically off, opening is left to a listener of OnChestCkicled
				// calling Open.
				if (openAutomatically && !IsAlreadyOpen)
				{
					Open();
				}
			}
		}
		else if (this.OnChestCantBeOpened != null)
		{
			this.OnChestCantBeOpened(this);
		}
	}

	private void HandleChestShake()
	{
		if (this.OnChestShake != null)
		{
			this.OnChestShake(this);
		}
	}

	public void Open()
	{
		if (!IsAlreadyOpen)
		{
			IsOpening = true;
			Animator.SetTrigger("Open");
			foreach (GameObject item in disableWhenOpen)
			{
				item.gameObject.SetActive(false);
			}
			if (!muteChestSound)
			{
				if (mixerToOutputSound == SoundManager.SoundMangerAudiomixers.GameSFX)
				{
					SoundManager.Instance.Play2DSound(openSound, mixerToOutputSound);
				}
				else
				{
					SoundManager.Instance.Play3DSound(openSound, base.transform.position, UnityEngine.Random.Range(0.9f, 1.1f));
				}
			}
			GetComponent<Collider>().enabled = false;
			IsAlreadyOpen = true;
		}
	}

	public void OpenAgain()
	{
		ResetChest();
		Open();
	}

	public void Shake()
	{
		if (IsAlreadyOpen)
		{
			Animator.SetTrigger("Shake");
		}
	}

	private void HandleOpenChestEvent()
	{
		// Unlike Awake, this assumes openChestparticles is assigned.
		openChestparticles.gameObject.SetActive(true);
		openChestparticles.GetComponent<ParticleSystem>().Play();
		if (plane != null)
		{
			plane.SetActive(true);
		}
		if (this.OnChestOpened != null)
		{
			this.OnChestOpened(this);
		}
		// IsOpening stays true from Open until here, so OnChestOpened listeners still see it set.
		IsOpening = false;
	}

	public void ToggleCanBeOpened(bool _toggle)
	{
		ReadyToBeOpened = _toggle;
	}

	public void PlayIdleRandomly()
	{
		// Starts the idle on layer 0 at a random normalized time from 0 to 1, so chests placed
		// together are out of phase.
		Animator.Play(idleAnimationName, 0, UnityEngine.Random.Range(0f, 1f));
	}

	/// <summary>
	/// ReadyToBeOpened and IsOpening are left as they are; Rebind resets the Animator before the
	/// idle plays from its start.
	/// </summary>
	public void ResetChest()
	{
		IsAlreadyOpen = false;
		foreach (GameObject item in disableWhenOpen)
		{
			item.gameObject.SetActive(true);
		}
		GetComponent<Collider>().enabled = true;
		openChestparticles.gameObject.SetActive(false);
		Animator.Rebind();
		Animator.Play(idleAnimationName);
	}

	public void SetChestOnMute(bool mute = true)
	{
		muteChestSound = mute;
	}
}
