using System.Collections;
using UnityEngine;

public class WeaponTrailEffect : MonoBehaviour
{
	public GameObject trailObjectReference;
	GameObject trailObject;
	SpriteRenderer trailRenderer;
	float startTime;
	public Transform handAnchor;
	public AnimationCurve alphaCurve;
	Vector3 targetPosition;
	float speed;
	public float timeOn = 0.15f;
	public float attackDelay=0.1f;
	public Vector3 initialScale = Vector3.one;
	public Vector3 finalScale = Vector3.one;
	public float forwardSpeed=2;
	public Color initialColor= new Color (1, 1, 1, 0.68f);

	#region initialize
	/// <summary>
	/// If any argument is null, nothing is subscribed and no trail is created.
	/// </summary>
	public void Initialize(AnimationNotifier _notifier,Transform _handAnchor,Transform _hitPoint){
		if (_notifier == null ||_handAnchor == null ||_hitPoint==null) {
			return;
		}
		handAnchor = _handAnchor;
		//We initialize the events call
		_notifier.OnAttackStart += HandleOnAttackStart;
		//we create the initial gameObject baased on the prefab
		trailObject = Instantiate (trailObjectReference);
		trailRenderer=trailObject.GetComponent<SpriteRenderer>();
		trailObject.SetActive (false);
		//as it is a sprite-base, we have to multiply by the characters scale other wise it appears too large or too small
		float scaleMultiplier = 1;
		// The serialized scales are multiplied by the hand-to-hit-point distance. For example, 1.2
		// units gives a scale of 1.2. Calling this again compounds the scales.
		scaleMultiplier=(_hitPoint.position-handAnchor.position).magnitude;//I think magnitude is expensive
		initialScale *= scaleMultiplier;
		finalScale *= scaleMultiplier;
		trailRenderer.color = initialColor;
	}

	#endregion

	void HandleOnAttackStart (float _value)
	{
		//only if launch attack
		if (_value != -1) {
			StopAllCoroutines ();
			StartCoroutine (DelayedStart ());
		}
	}		
		

	void Update ()
	{
		if (trailObject!=null && trailObject.activeSelf) {
			//for the action timeOn, then set off
			if (Time.timeSinceLevelLoad > startTime + timeOn) {		
				trailObject.SetActive (false);
			}
			trailObject.transform.Translate (Vector3.right * forwardSpeed * Time.deltaTime,Space.Self);
			//scale process
			trailObject.transform.localScale = Vector3.Lerp (trailObject.transform.localScale, finalScale, Time.deltaTime * speed);

			//alpha process
			float progression = Mathf.InverseLerp (startTime, startTime + timeOn, Time.timeSinceLevelLoad);
			float alpha = alphaCurve.Evaluate (progression);
			Color tempColor = trailRenderer.color;
			tempColor.a = alpha;
			trailRenderer.color = tempColor;
		}
	}

	IEnumerator DelayedStart(){
		yield return new WaitForSeconds (attackDelay);
		startTime = Time.timeSinceLevelLoad;
		trailObject.SetActive (true);
		trailObject.transform.localScale = initialScale;
		trailObject.transform.parent = handAnchor;
		//avoid making the weapon vertical sometimes
		trailObject.transform.localRotation = Quaternion.identity*Quaternion.AngleAxis (270, Vector3.forward); ;
		trailObject.transform.localPosition = Vector3.zero;
		// With this speed, the scale lerp factor per frame is deltaTime/timeOn.
		speed = 1 / timeOn;
		startTime = Time.timeSinceLevelLoad;
		//sprite initial alpha
		Color tempColor = trailRenderer.color;
		tempColor.a = 1;
		trailRenderer.color = tempColor;
	}
}
