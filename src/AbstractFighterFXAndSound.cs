/*
 * Turns a fighter's animation events, life changes and attack results into sounds, particles,
 * camera shakes and a colour tint on its skin material. Start finds the fighter's AbstractFighter,
 * AnimationNotifier, LifeModule and Animator and subscribes handlers to their events, and
 * OnDisable removes the same handlers. Clips and particle prefabs come from fxContainer and are
 * played through the SoundManager and ParticleSystemManager singletons. Update drives two pieces
 * of shared state: it fades a tint that HandleOnLifeChange starts, and it sets the volume of a
 * push loop sound that TogglePushed starts and stops.
 */
using System;
using System.Collections;
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class AbstractFighterFXAndSound : MonoBehaviour
{
	/// <summary>
	/// Source of every clip and particle prefab; most handlers read it without a null check, so it
	/// has to be assigned before any event fires.
	/// </summary>
	public FXHitContainerCombat fxContainer;
	GameObject pushedParticles;
	/// <summary>
	/// Fighter position on the previous frame while the push loop plays; Update compares against it
	/// to get the movement speed.
	/// </summary>
	Vector3 lastPosition = Vector3.zero;
	AbstractFighter fighter;
	/// <summary>
	/// Stays null when there is no FighterEquipment, and the weapon-dependent branches then fall
	/// back to the fighter's own position or do nothing.
	/// </summary>
	Weapon myWeapon;
	Renderer myRenderer;
	/// <summary>
	/// Passed as the pitch in most Play3DSound calls; the heavy-hit, block, hit and fall sounds do
	/// not use it.
	/// </summary>
	[Tooltip("Most of the sounds will be modified by this pitch.Must in in sync qith the city one")]
	public float defaultPitchMultiplier=1f;

	/// <summary>
	/// Tints have zero alpha and no blue, so Update only needs to watch red and green to know when
	/// the fade has reached black.
	/// </summary>
	Color damgeColorTint = new Color (0.7f, 0, 0, 0);
	Color recoverHealthColorTint = new Color (0, 0.7f, 0, 0);
	/// <summary>
	/// Set by HandleOnLifeChange and cleared by Update once the tint has faded out.
	/// </summary>
	private bool doColorAnim;

	Transform hipsTransform;
	/// <summary>
	/// Non-null only between TogglePushed(true) and TogglePushed(false); Update uses it as the flag
	/// for volume control.
	/// </summary>
	AudioSource pushLoopSound;
	// Use this for initialization
	void Start ()
	{
		// The fighter has to be fetched first because the notifier, life module and animator below
		// are all read through it.
		fighter = GetComponent<AbstractFighter> ();

		FighterEquipment fEquipment = GetComponent<FighterEquipment> ();
		if (fEquipment != null) {
			myWeapon = fEquipment.GetWeapon ();
		}

		// Each subscription here has a matching removal in OnDisable, so adding an event means
		// changing both places.
		AnimationNotifier notifier = fighter.GetComponent<AnimationNotifier> ();
		notifier.OnHitGround += HandleOnHitGround;
		notifier.OnDummyBlock += HandleOnDummyBlock;
		notifier.OnAttackStart += HandleOnAttackStart;
		notifier.OnHeavyHitFloor += HandleOnHeavyHitFloor;
		notifier.OnShout += HandleOnShout;
		notifier.OnDodge += HandleOnDodge;
		notifier.OnTaunt += HandleOnTaunt;
		notifier.OnJump += HandleOnJump;
		notifier.OnSkillScream += HandleOnSkillScream;
		notifier.OnSkillFx += HandleOnSkillFx;
		notifier.OnWeaponFX += OnWeaponFX;

		LifeModule lifeModule = fighter.GetComponent<LifeModule> ();
		lifeModule.OnLifeChange += HandleOnLifeChange;

		fighter.OnAttack += HandleOnAttack;
		fighter.OnConditionMiss += HandleOnConditionMiss;

		// May be null at this point; HandleOnLifeChange tries again before it tints.
		myRenderer = GetFighterSkinSkinnedMeshRenderer ();
		hipsTransform = fighter.GetComponent<Animator> ().GetBoneTransform (HumanBodyBones.Hips);
	}

	void HandleOnTaunt ()
	{
		AudioClip audioClip= fxContainer.GetSoundClip (fxContainer.taunt);
		SoundManager.Instance.Play3DSound (audioClip, transform.position,defaultPitchMultiplier,SoundManager.SoundMangerAudiomixers.FX);
	}

	void HandleOnJump ()
	{
		ParticleSystemManager.Instance.Emit (fxContainer.particleFallOrJump, transform.position, true);
		AudioClip audioClip= fxContainer.GetSoundClip (fxContainer.soundFxJump);
		SoundManager.Instance.Play3DSound (audioClip, transform.position,defaultPitchMultiplier,SoundManager.SoundMangerAudiomixers.FX);
	}

	void HandleOnDodge ()
	{
		AudioClip audioClip= fxContainer.GetSoundClip ( fxContainer.soundFxJump);
		// Reuses the jump clip, and the dodge particles appear 0.2 seconds after the sound.
		StartCoroutine ( DelayedParticlePlay( fxContainer.particlesDodge,transform,0.2f));
		SoundManager.Instance.Play3DSound (audioClip, transform.position,defaultPitchMultiplier,SoundManager.SoundMangerAudiomixers.FX);
	}

	/// <summary>
	/// Reads the target position only after the delay, so the particles appear where the target is
	/// then: one unit above it, pointing opposite to its forward.
	/// </summary>
	IEnumerator DelayedParticlePlay(GameObject _particles,Transform _target,float _delay){
		yield return new WaitForSeconds (_delay);
		ParticleSystemManager.Instance.Emit (_particles, _target.position+Vector3.up, -_target.forward, true);
	}

	void HandleOnShout (UnityEngine.Object _audioClip)
	{
		// The animation event can pass any object; if it is not an AudioClip the cast gives null
		// and the container's shout clip is used.
		AudioClip audioClip = _audioClip as AudioClip;
		if (audioClip == null) {
			audioClip = fxContainer.GetSoundClip (fxContainer.shout);
		}

		SoundManager.Instance.Play3DSound (audioClip, transform.position,defaultPitchMultiplier,SoundManager.SoundMangerAudiomixers.FX);
	}

	void HandleOnSkillScream ()
	{
		AudioClip audioClip= fxContainer.GetSoundClip (fxContainer.skillScream);
		SoundManager.Instance.Play3DSound (audioClip, transform.position,defaultPitchMultiplier,SoundManager.SoundMangerAudiomixers.FX);
	}

	//by now the same as shout but who knows in the future
	void HandleOnSkillFx (UnityEngine.Object _skillFX)
	{
		// Has no fallback, so a non-AudioClip object reaches Play3DSound as a null clip.
		AudioClip audioClip = _skillFX as AudioClip;
		SoundManager.Instance.Play3DSound (audioClip, transform.position,defaultPitchMultiplier,SoundManager.SoundMangerAudiomixers.FX);
	}

	public void PlayEnterArenaFX ()
	{
		// Without an enter-arena prefab nothing plays, not even the enter-arena sound.
		if (fxContainer.optionalEnterArenaParticles == null) {
			return;
		}
		StartCoroutine (DelayedPlayEnterArenaFX ());
	}

	IEnumerator DelayedPlayEnterArenaFX ()
	{
		yield return new WaitForSeconds (fxContainer.enterArenaParticlesDelay);
		GameObject particlesInstance = Instantiate (fxContainer.optionalEnterArenaParticles);
		particlesInstance.transform.position = transform.position;
		ParticleSystem particles = particlesInstance.GetComponent<ParticleSystem> ();
		SoundManager.Instance.Play3DSound (fxContainer.optionalEnterArenaSound, transform.position, SoundManager.SoundMangerAudiomixers.FX);
		// The instance lives for the main duration of its ParticleSystem, so the prefab needs that
		// component at its root.
		Destroy (particlesInstance, particles.main.duration);
	}

	void OnDisable ()
	{
		// fighter is still null if the component is disabled before Start has run, and then there
		// is nothing to unsubscribe.
		if (fighter != null) {
			AnimationNotifier notifier = fighter.GetComponent<AnimationNotifier> ();
			notifier.OnHitGround -= HandleOnHitGround;
			notifier.OnDummyBlock -= HandleOnDummyBlock;
			notifier.OnAttackStart -= HandleOnAttackStart;
			notifier.OnHeavyHitFloor -= HandleOnHeavyHitFloor;
			notifier.OnShout -= HandleOnShout;
			notifier.OnDodge -= HandleOnDodge;
			notifier.OnTaunt -= HandleOnTaunt;
			notifier.OnJump -= HandleOnJump;
			notifier.OnSkillScream -= HandleOnSkillScream;
			notifier.OnSkillFx -= HandleOnSkillFx;
			notifier.OnWeaponFX -= OnWeaponFX;

			LifeModule lifeModule = fighter.GetComponent<LifeModule> ();
			lifeModule.OnLifeChange -= HandleOnLifeChange;
			fighter.OnConditionMiss -= HandleOnConditionMiss;
			fighter.OnAttack -= HandleOnAttack;
		}
	}

	void Update ()
	{		
		if (pushLoopSound != null) {
			// Squared distance moved since the last frame, so it depends on frame rate.
			float deltaSpeed = (fighter.transform.position - lastPosition).sqrMagnitude;

			{
				// Volume is this value divided by 0.32 and clamped: a squared step of 0.16 gives
				// half volume, and 0.32 or more gives full volume.
				float curveValue=Mathf.Clamp01(deltaSpeed/0.32f);
				pushLoopSound.volume=curveValue;
				lastPosition = fighter.transform.position;
			}		
		}
		if (doColorAnim) {
			// Each frame moves the colour a fraction deltaTime*3 toward black; at 60 fps that is
			// 5%, so red 0.7 drops below 0.02 after about 70 frames, roughly 1.2 seconds.
			Color color = Color.Lerp (myRenderer.material.color, Color.black, Time.deltaTime * 3);
			TintFighter (color);
			// The fade snaps to pure black at the end so that a slow asymptotic tail does not keep
			// Update tinting forever.
			if(color.r<0.02f && color.g<0.02f){
				TintFighter (Color.black);
				doColorAnim = false;
			}
		}
	}

	void HandleOnHitGround ()
	{			
		// A landing plays the fall variant of the dust and sound.
		OnFallOrJump (false);
	}

	void HandleOnDummyBlock ()
	{
		// Passing true marks the block as a dummy block, which skips the slow motion and the
		// camera shake.
		OnHitBlocked (true);
	}

	void HandleOnAttackStart (float _value)
	{
		// Pitch varies randomly from 0.8 to 1.2 times the default multiplier on every attack
		// start.
		AudioClip startAttackSound = fxContainer.GetSoundClip (fxContainer.soundFxAttackStart);
		//random pitch
		SoundManager.Instance.Play3DSound (startAttackSound, transform.position, UnityEngine.Random.Range(0.8f,1.2f)*defaultPitchMultiplier,SoundManager.SoundMangerAudiomixers.FX);
	}

	void HandleOnHeavyHitFloor (float _option)
	{
		//default sound,when your character falls on the floor
		AudioClip heavyHitSound = fxContainer.GetSoundClip (fxContainer.soundHeavyHitFloor);
		SoundManager.Instance.Play3DSound (heavyHitSound, transform.position, UnityEngine.Random.Range(0.8f,1.2f),SoundManager.SoundMangerAudiomixers.FX);

		//if attack option 0, particles on hit-point
		Vector3 particlePosition = Vector3.zero;
		// Option 0 with a weapon puts the dust at the weapon's hit point projected onto the floor,
		// raised by 0.01; any other case uses the fighter's feet.
		if (myWeapon != null && _option == 0) {
			particlePosition= myWeapon.GetHitPointFloorProjection ()+Vector3.up*0.01f;
		} else {
			//otherwise, particles on feet
			particlePosition = transform.position;
		}
		ParticleSystemManager.Instance.Emit(fxContainer.particleHeavyHitFloor ,particlePosition,true);	
		//camera shake effect
		CameraNoiseAndShake cameraShake = Camera.main.GetComponent<CameraNoiseAndShake> ();
		if (cameraShake != null) {
			cameraShake.Shake (0.5f, 30f, new Vector3 (0.2f, 0.2f, 0.2f));
		}
	}	

	/// <summary>
	/// A rise in life gives a green tint and healing effects for the amount gained; a fall or no
	/// change gives the red damage tint.
	/// </summary>
	void HandleOnLifeChange (LifeModule _who, float _currentLife, float _previous, float _percentage)
	{		
		// Retries the renderer lookup, since the skin may not have been found in Start.
		if (myRenderer == null) {
			myRenderer = GetFighterSkinSkinnedMeshRenderer ();
		}
		if (myRenderer != null) {
			if (_currentLife > _previous) {
				TintFighter (recoverHealthColorTint);
				doColorAnim = true;
				OnHealing (_currentLife - _previous);
			} else {
				TintFighter (damgeColorTint);
				doColorAnim = true;
			}
			// The shader's _DamageRange gets the life percentage clamped to 0.1..1, so 0.05
			// becomes 0.1.
			myRenderer.material.SetFloat ("_DamageRange", Mathf.Clamp (_percentage, 0.1f, 1));
		}
	}

	void HandleOnConditionMiss (DamageCondition.DamageConditionSerializable _condition,bool _byModifiers)
	{
		GFFLabelManager.Instance.ShowInmuneLabel (transform,_condition,_byModifiers);
	}
		

	/// <summary>
	/// Returns the attack result unchanged; its only effect is a camera shake.
	/// </summary>
	AbstractFighter.AttackResult HandleOnAttack (AbstractFighter.AttackResult _attackResult)
	{
		CameraNoiseAndShake cameraShake = Camera.main.GetComponent<CameraNoiseAndShake> ();
		//the camera attacks will improve in intensity depending on the points of damage made
		if (cameraShake == null) {
			return _attackResult;
		}
		// A strong shake happens when more than 4 successes are rolled in either sign (-5 counts),
		// on a critical hit or on a back attack; every other attack gets the weaker shake.
		if (Mathf.Abs(_attackResult.successes) > 4 || _attackResult.isCritic ||_attackResult.attackType==AttackTypes.BACK) {
			cameraShake.Shake (0.25f, 25f, new Vector3 (0.2f, 0.2f, 0.2f));
		} else {
			cameraShake.Shake (0.15f, 20f, new Vector3 (0.1f, 0.1f, 0.1f));
		}
		return _attackResult;
	}

	void OnWeaponFX ()
	{
		if (myWeapon != null) {
			myWeapon.DoWeaponFX ();
		}
	}


	//call from outside
	public void DeadFx (GameObject _who, AttackTypes _attackType)
	{
		// Plays nothing while this component is disabled.
		if (enabled) {			
			AudioClip deadSfx = fxContainer.GetSoundClip (fxContainer.soundFxDeath);
			SoundManager.Instance.Play3DSound (deadSfx, transform.position,defaultPitchMultiplier,SoundManager.SoundMangerAudiomixers.FX);
			//for ranged or combat impact-special dead particles, cliff impact goes without dead particles but with more camera shake
			if (_attackType != AttackTypes.CLIFF) {
				Instantiate (fxContainer.particleDead, transform.position + Vector3.up * 1.5f, transform.rotation);
				CombatManager.Instance.GetComponent<CombatTimeController> ().SlowmoHit (0.1f, 1f);
			}
		}
	}	

	//call from outside
	public void OnFighterAttack ()
	{
		AudioClip gruntSound = fxContainer.GetSoundClip (fxContainer.soundFxGrunt);
		SoundManager.Instance.Play3DSound (gruntSound, transform.position,defaultPitchMultiplier,SoundManager.SoundMangerAudiomixers.FX);
	}

	//another blocked,my fighter has to do something
	public void OnHitBlocked (bool _dummy=false)
	{
		//hit sound metal,depending on the weapon?
		AudioClip metalSound = fxContainer.GetSoundClip (fxContainer.soundFxMetal);
		SoundManager.Instance.Play3DSound (metalSound, transform.position,SoundManager.SoundMangerAudiomixers.FX);
		//particle to indicate the block

		Vector3 position = hipsTransform.position + Vector3.up * 0.25f +fighter.transform.forward;		
		ParticleSystemManager.Instance.Play (fxContainer.particleHitMetal, position, true);


		// Blocks by real fighters also trigger slow motion and a shake if the main camera has a
		// CameraNoiseAndShake.
		if (!_dummy) {
			//slow-mo + shake, every time another figther blocks an attack it should do something pretty like
			CombatManager.Instance.GetComponent<CombatTimeController> ().SlowmoHit (0.3f, 0.5f);

			CameraNoiseAndShake cameraShake = Camera.main.GetComponent<CameraNoiseAndShake> ();
			if (cameraShake != null) {
				cameraShake.Shake (0.15f, 25f, new Vector3 (0.1f, 0.1f, 0.1f));
			}
		}
	}

	public void DodgeParticles (float delay)
	{
		StartCoroutine ( DelayedParticlePlay( fxContainer.particlesDodge,transform,delay));
	}

	public void OnHit (float _damage)
	{
		// Zero or negative damage produces no sound and no particles.
		if (_damage <= 0) {
			return;
		}

		//hit sound flesh, depending on the weapon?		
		AudioClip fleshSound = fxContainer.GetSoundClip (fxContainer.soundFxFlesh);
		SoundManager.Instance.Play3DSound (fleshSound, transform.position,SoundManager.SoundMangerAudiomixers.FX);

		//hit sound damage grunt3d
		AudioClip hitSound = fxContainer.GetSoundClip (fxContainer.soundFxDamage);
		SoundManager.Instance.Play3DSound (hitSound, transform.position,SoundManager.SoundMangerAudiomixers.FX);

		//particle to indicate the hit
		Vector3 position = transform.position + Vector3.up * 1.5f + Vector3.forward;		
		ParticleSystemManager.Instance.Play (fxContainer.particleHitFlesh, position, -transform.forward, true);
	}

	//hit from a dummy to the hero
	public void OnDummyHit ()
	{
		//hit sound flesh, depending on the weapon?
		AudioClip fleshSound = fxContainer.GetSoundClip (fxContainer.soundFxFlesh );
		SoundManager.Instance.Play3DSound (fleshSound, transform.position,SoundManager.SoundMangerAudiomixers.FX);
		//particle to indicate the hit
		Vector3 position = transform.position + Vector3.up * 1.5f + Vector3.forward;		
		ParticleSystemManager.Instance.Play (fxContainer.particleHitFlesh, position, -transform.forward, true);
	}

	public void OnSkill ()
	{
		GameObject particleFX = fxContainer.GetParticles (fxContainer.particleDoSkill);
		ParticleSystemManager.Instance.Play (particleFX, transform.position, true);
	}

	/// <summary>
	/// Passing true starts the push dust and loop sound; passing false stops them. Update controls
	/// the loop's volume only while pushLoopSound is set.
	/// </summary>
	public void TogglePushed (bool _toggle)
	{
		//significa que has sido empujado por una habilidad o lo que sea, cuando cesa el particle debe destruirse
		if (_toggle) {
			// Without fxContainer no dust or sound is created; only lastPosition is reset.
			if (fxContainer != null) {
				GameObject particlesPush = fxContainer.GetParticles (fxContainer.particlePushDust);
				pushedParticles = Instantiate (particlesPush, fighter.MyTransform.position, particlesPush.transform.rotation);
				pushedParticles.transform.SetParent (fighter.MyTransform, false);
				// The dust follows the fighter as a child, 0.2 above its root.
				pushedParticles.transform.localPosition = Vector3.up *0.2f;
				pushLoopSound=SoundManager.Instance.Play3DSound (fxContainer.GetSoundClip (fxContainer.soundFxPushedLoop),transform.position,true,1,1,SoundManager.SoundMangerAudiomixers.FX);
				if (pushLoopSound != null) {
					pushLoopSound.transform.parent = transform;
				}
			}
			if (fighter != null) {
				// Resetting lastPosition keeps the first Update frame from treating the whole
				// distance since the last push as one step.
				lastPosition = fighter.MyTransform.position;
			}
		} else {
			if (pushedParticles != null) {
				ParticleSystem particles = pushedParticles.GetComponent<ParticleSystem> ();
				if (particles != null) {
					particles.Stop ();
					// The emitter stops first and is destroyed after the constant start lifetime,
					// so particles already emitted can finish.
					Destroy (particles.gameObject, particles.main.startLifetime.constant);
				}
			}
			if (pushLoopSound != null) {
				// The sound is detached, stopped and deactivated, and the cleared reference stops
				// Update from changing its volume.
				pushLoopSound.transform.parent =null;
				pushLoopSound.Stop();
				pushLoopSound.gameObject.SetActive (false);
				pushLoopSound = null;
			}
		}
	}

	public void OnFallOrJump (bool _jump)
	{		
		GameObject dustParticle = fxContainer.GetParticles (fxContainer.particleFallOrJump);
		ParticleSystemManager.Instance.Play (dustParticle, transform.position, true);
		AudioClip audioClip = null;
		if (_jump) {
			audioClip = fxContainer.GetSoundClip (fxContainer.soundFxJump);
		} else {
			audioClip = fxContainer.GetSoundClip (fxContainer.soundFxFall);
		}		
		// The sound plays at fighter.MyTransform while the dust uses this component's transform.
		SoundManager.Instance.Play3DSound (audioClip, fighter.MyTransform.position,SoundManager.SoundMangerAudiomixers.FX);
	}

	public void OnHealing (float _quantity)
	{
		GameObject healingParticle = fxContainer.GetParticles (fxContainer.particleHealing);
		ParticleSystemManager.Instance.Play (healingParticle, transform.position,true);	
		GFFLabelManager.Instance .ShowLifeLabel (transform, _quantity);
	}

	/// <summary>
	/// With several skinned renderers, the one named "Skin" is returned, the last one if several
	/// match, or null if none matches; with a single renderer it is returned whatever its name.
	/// </summary>
	public SkinnedMeshRenderer GetFighterSkinSkinnedMeshRenderer ()
	{
		SkinnedMeshRenderer mySkinnedMeshRenderer = null;
		SkinnedMeshRenderer[] allSkins = GetComponentsInChildren<SkinnedMeshRenderer> ();
		if (allSkins != null) {
			if (allSkins.Length > 1) {
				foreach (SkinnedMeshRenderer skin in allSkins) {
					if (skin.gameObject.name == "Skin") {
						mySkinnedMeshRenderer = skin;
					}
				}
			} else { 	//we only have one child skinnedMeshRendered, it is the one
				mySkinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer> ();
			}
		}
		return mySkinnedMeshRenderer;
	}

	/// <summary>
	/// The renderer has to be non-null; Update only calls this after HandleOnLifeChange has
	/// confirmed the renderer exists.
	/// </summary>
	public void TintFighter (Color color)
	{
		myRenderer.material.color = color;
	}
}
