/*
 * Flashes the renderer's material from its original color toward targetColor along
 * colorChangeCurve. Initialize records that color and disables the component; DoColorAnim restarts
 * the timer and enables it, and Update then runs for colorAnimationTime seconds before
 * StopColorAnim restores the color and disables it again.
 */
using UnityEngine;

public class WeaponFXController : MonoBehaviour {
	[SerializeField] float colorAnimationTime = 1.0f;
	[SerializeField] GameObject particleOnHit;
	[SerializeField][ColorUsage(true, true)] Color targetColor;
		
	[SerializeField] AnimationCurve colorChangeCurve;

	Weapon myWeapon;
	Color originalColor;

	Renderer myRenderer;

	float currentAnimationTime;
	float animationSpeed;
	bool initialized =false;

	public void Initialize(Weapon weaponTarget){
		myWeapon = weaponTarget;
		myRenderer = GetComponent<Renderer> ();

		originalColor = myRenderer.material.color;

		initialized = true;
		this.enabled = false;
	}

	public void EmitParticleOnHit(){
		ParticleSystemManager.Instance.Emit(particleOnHit, myWeapon.GetHitPoint(), true);
	}

	public void DoColorAnim(){
		currentAnimationTime = 0.0f;
		this.enabled = true;
	}

	void Update(){
		if (!initialized) {
			return;
		}

		if (currentAnimationTime < colorAnimationTime) {
			// With colorAnimationTime 1 and 0.25 s elapsed, the curve is sampled at 0.25 and its
			// value is the lerp factor.
			float animationNormalized = currentAnimationTime / colorAnimationTime;
			float evaluateTime = colorChangeCurve.Evaluate(animationNormalized);

			myRenderer.material.color = Color.Lerp (originalColor, targetColor, evaluateTime);

			currentAnimationTime += Time.deltaTime;
		}else{
			StopColorAnim();
		}
	}

	void StopColorAnim(){
		this.enabled = false;
		myRenderer.material.color = originalColor;
	}

	public void ToggleColor(bool toggle){
		if (toggle) {
			myRenderer.material.color = targetColor;
		}else{
			myRenderer.material.color = originalColor;
		}
	}
}
