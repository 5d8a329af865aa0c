/*
 * Finds a child named HitPoint, passes it to an optional WeaponTrailEffect and initializes the
 * required WeaponFXController; Awake does this only when debugInitialize is set. Callers read the
 * hit point, raw or projected onto the Floor layer, and trigger the color flash.
 */
using UnityEngine;

[RequireComponent(typeof(WeaponFXController))]
public class Weapon : MonoBehaviour {
	const string HIT_POINT_NAME = "HitPoint";
    Transform hitPoint;
	public bool debugInitialize = false;
	WeaponFXController weaponFXController;

	private	void Awake() {
		if (debugInitialize) {
			AnimationNotifier animationNotifier =  GetComponentInParent<AnimationNotifier>() ;

			Initialize(animationNotifier);
		}
	}

	public void Initialize(AnimationNotifier _animationNotifier) {
		// Enumerating the Transform from GetComponentInChildren, which returns this object's own
		// Transform first, visits its direct children only.
		foreach (Transform child in GetComponentInChildren<Transform>()) {
			if (string.Equals(child.name.Trim(), HIT_POINT_NAME)) {
				hitPoint = child;
				break;
			}
		}

		WeaponTrailEffect trail = GetComponent<WeaponTrailEffect>() ;
		if (trail != null && _animationNotifier!=null) {
			trail.Initialize (_animationNotifier, transform.parent, hitPoint) ;
		}

		weaponFXController = GetComponent<WeaponFXController>();
		if (weaponFXController != null) {
			weaponFXController.Initialize (this);
		}
	}

    public Vector3 GetHitPoint() {
        if (hitPoint != null) {
			return hitPoint.position;
		}else {
			return transform.position;
		}
    }

	public Vector3 GetHitPointFloorProjection(){
		Vector3 startPos = transform.position;

		if(hitPoint !=null){
			startPos= hitPoint.position;
		} else {
			startPos = transform.position;
		}

		// Casting from 100 units above also finds floor a little above the point; a miss falls
		// back to the weapon's position, not the hit point's.
		Ray ray = new Ray (startPos + (Vector3.up * 100), Vector3.down);
		RaycastHit hit = new RaycastHit ();

		if (Physics.Raycast (ray, out hit, 1E8f, 1 << LayerMask.NameToLayer ("Floor"))) {
			return hit.point;
		} else {
			return transform.position;
		}
	}

	public void DoWeaponFX(){
		if (weaponFXController != null) {
			weaponFXController.DoColorAnim ();
		}
	}
}
