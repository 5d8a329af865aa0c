/*
 * Animates one pooled label that floats away from a world-space target. EnableLabel resolves
 * cameras, sets text, icons and a random drift, places the label and activates it. Update then
 * projects the target through the 3D camera each frame, adds a curve-driven offset, fades the
 * text, shadow, outline and icons by the alpha curve and scales by the scale curve. When time runs
 * out or the target is destroyed, it raises OnAnimationFinished and deactivates itself, which
 * frees it for reuse.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour used by FloatingLabel prefab to animate itself on screen
/// </summary>
public class FloatingLabel : MonoBehaviour
{
	public event Action<FloatingLabel> OnAnimationFinished;

	public Image[] icons;
	public Text myLabel;
	public Shadow shadow;
	public Outline outline;
	public AnimationCurve offsetCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	public AnimationCurve alphaCurve = new AnimationCurve(new Keyframe(1, 1), new Keyframe(1, 1));
	public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	public Vector3 targetOffset = Vector3.up;
	public float maxOnScreenDisplacement = 0.2f;
	public float randomVerticalOffset = 0.1f;
	public float horizontalVerticalOffset = 0.03f;

	public float direction = 1; // 1 For up floating text, -1 for down floating text
	[HideInInspector] public bool autoDisable = true;


	public bool InGroup { get; set; }


	Vector3 startPosition;
	bool followTarget;
	Transform target;
	float animTime;

	RectTransform myRectTransform;
	Camera camera3D;
	Camera hudCamera;

	float currentTime = 0;
	float auxFloat;
	float auxFloat2;

	private void Awake()
	{
		myRectTransform = GetComponent<RectTransform>();
		// Starts inactive, so a freshly instantiated label counts as free until EnableLabel
		// activates it.
		gameObject.SetActive(false);
	}

	private void Update()
	{
		// A destroyed target ends the animation at once and raises the same event as a normal
		// finish.
		if (target == null)
		{
			if (OnAnimationFinished != null)
			{
				OnAnimationFinished(this);
			}
			gameObject.SetActive(false);
			return;
		}

		float factor = currentTime / animTime;
		// With autoDisable off, the animation holds at its midpoint: time is clamped to half of
		// animTime, so the label stays visible until ForceFinish or loss of the target.
		if (!autoDisable && factor >= 0.5f)
		{
			currentTime = animTime / 2;
			factor = 0.5f;
		}

		// Grouped labels are moved by their group parent, so only alpha and scale are animated for
		// them.
		if (!InGroup)
		{
			Vector3 targetPoint = target.position + targetOffset;
			Vector3 viewportPoint = camera3D.WorldToViewportPoint(targetPoint);

			// Example: maxOnScreenDisplacement 0.2, random extra 0.05, direction 1 and a curve
			// value of 0.5 lift the label by 0.125 of the viewport height.
			float verticalOffset = (maxOnScreenDisplacement + auxFloat) * direction * offsetCurve.Evaluate(factor);
			float horizontalOffset = auxFloat2 * offsetCurve.Evaluate(factor);

			viewportPoint.y = viewportPoint.y + verticalOffset;
			viewportPoint.x = viewportPoint.x + horizontalOffset;

			myRectTransform.position = ViewportToScreenPoint(viewportPoint);
		}

		Color myColor = myLabel.color;
		myColor.a = alphaCurve.Evaluate(factor);
		myLabel.color = myColor;

		if (shadow != null)
		{
			Color effectColor = shadow.effectColor;
			effectColor.a = myColor.a;
			shadow.effectColor = effectColor;
		}

		if (outline != null)
		{
			Color effectColor = outline.effectColor;
			effectColor.a = myColor.a;
			outline.effectColor = effectColor;
		}

		for (int i = 0; i < icons.Length; i++)
		{
			Color iconColor = icons[i].color;
			iconColor.a = alphaCurve.Evaluate(factor);
			icons[i].color = iconColor;
		}

		myRectTransform.localScale = Vector3.one * scaleCurve.Evaluate(factor);

		currentTime += Time.deltaTime;

		if (currentTime >= animTime)
		{
			if (OnAnimationFinished != null)
			{
				OnAnimationFinished(this);
			}
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Enable the label calling this function after set its target and final new position
	/// </summary>
	public void EnableLabel(string _text, Color _color, Transform _target, float _animTime = 1f, params Sprite[] _sprites)
	{
		myLabel.color = _color;
		EnableLabel(_text, _target, _animTime, _sprites);
	}

	/// <summary>
	/// Enable the label calling this function after set its target and final new position
	/// </summary>
	public void EnableLabel(string _text, Transform _target, float _animTime = 1f, params Sprite[] _sprites)
	{
		CheckAndRefreshCameras();

		// With no 3D camera the label cannot be projected, so it is dropped and stays free in the
		// pool.
		if (camera3D == null)
		{
			target = null;

			gameObject.SetActive(false);

			return;
		}

		myLabel.text = _text;
		myLabel.ArabicFix();
		target = _target;
		animTime = _animTime;
		// direction and InGroup are reset because a pooled label keeps the values from its
		// previous use.
		direction = 1;

		InGroup = false;

		Vector3 myPoint = camera3D.WorldToViewportPoint(_target.position + targetOffset);
		myRectTransform.position = ViewportToScreenPoint(myPoint);

		currentTime = 0;
		gameObject.SetActive(true);

		// Icons beyond the supplied sprites are hidden, so a call with no sprites hides all of
		// them.
		for (int i = 0; i < icons.Length; i++)
		{
			if (_sprites != null && i < _sprites.Length)
			{
				icons[i].sprite = _sprites[i];
				icons[i].gameObject.SetActive(true);
			}
			else
			{
				icons[i].gameObject.SetActive(false);
			}
		}

		auxFloat = UnityEngine.Random.Range(0, randomVerticalOffset);
		auxFloat2 = UnityEngine.Random.Range(-horizontalVerticalOffset, horizontalVerticalOffset);

		// One immediate step applies the starting alpha, scale and offset before the first
		// rendered frame.
		Update();
	}

	public void SetCameras(Camera _3DCamera, Camera _HUDCamera)
	{
		camera3D = _3DCamera;
		hudCamera = _HUDCamera;
	}

	Vector3 ViewportToScreenPoint(Vector3 _viewport)
	{
		if (hudCamera != null)
		{
			Vector3 ret = hudCamera.ViewportToWorldPoint(_viewport);
			// Places the label just beyond the HUD camera's near plane, in front of that camera.
			ret.z = hudCamera.transform.position.z + hudCamera.nearClipPlane * 2;
			return ret;
		}

		// Without a HUD camera, the viewport point is scaled to screen pixels instead.
		return new Vector3(_viewport.x * Screen.width, _viewport.y * Screen.height, 0);
	}

	public void ForceFinish()
	{
		// Jumping to the end makes this step raise the finish event and deactivate the label
		// immediately.
		currentTime = animTime;
		Update();
	}

	void CheckAndRefreshCameras()
	{

		// The HUD camera comes from the city HUD when its root is active, otherwise from the map
		// HUD.
		if (hudCamera == null)
		{
			if (CityHud.Instance != null && CityHud.Instance.transform.root.gameObject.activeSelf)
			{
				Canvas myCanvas = CityHud.Instance.GetComponent<Canvas>();
				if (myCanvas != null)
				{
					hudCamera = myCanvas.worldCamera;

				}
			}
			else if (MapHud.Instance != null && MapHud.Instance.transform.root.gameObject.activeSelf)
			{
				Canvas myCanvas = MapHud.Instance.GetComponent<Canvas>();
				if (myCanvas != null)
				{
					hudCamera = myCanvas.worldCamera;
				}
			}
		}

		if (camera3D == null)
		{
			// Prefers ScreenResolutionChanger.RtCamera and falls back to the main camera.
			camera3D = ScreenResolutionChanger.RtCamera;
			if (camera3D == null)
			{
				camera3D = Camera.main;
			}
		}
	}
}
