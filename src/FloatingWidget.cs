using UnityEngine;

/// <summary>
/// MonoBehaviour that keeps a HUD widget anchored over a target on screen
/// </summary>
public class FloatingWidget : MonoBehaviour
{
	public bool setted { get; private set; }
	public Vector2 offset;

	[SerializeField]
	Transform target;
	Camera camera3D;
	RectTransform myRectTransform;

	private void Awake()
	{
		setted = false;
		if (myRectTransform == null)
		{
			myRectTransform = GetComponent<RectTransform>();
		}
	}

	/// <summary>
	/// Init FloatingWidget to follow target position
	/// </summary>
	/// <param name="_target"></param>
	public void Init(Transform _target)
	{
		// A null target is ignored, leaving any previous state unchanged.
		if (_target == null)
		{
			return;
		}
		if (!setted)
		{
			camera3D = Camera.main;
		}
		setted = true;
		target = _target;

		if (myRectTransform == null)
		{
			myRectTransform = GetComponent<RectTransform>();
		}
		Reposition();
	}

	/// <summary>
	/// Init FloatingWidget to follow target with the offset
	/// </summary>
	/// <param name="_target"></param>
	/// <param name="_offset"></param>
	public void Init(Transform _target, Vector2 _offset)
	{
		Init(_target);
		// The offset is stored only when Init accepted a target.
		if (setted)
		{
			offset = _offset;
		}
	}

	private void Update()
	{
		if (setted)
		{
			Reposition();
		}
	}

	private void Reposition()
	{
		Vector3 verticalOffset = Vector3.up * offset.y;
		// Horizontal offset follows the camera's right axis and vertical offset follows world up.
		Vector3 horizontalOffset = camera3D.transform.right * offset.x;
		Vector3 finalPos = camera3D.WorldToViewportPoint(target.position + horizontalOffset + verticalOffset);

		// Positions by anchors: a viewport point of (0.25, 0.8) anchors at 25% width and 80%
		// height of the parent.
		myRectTransform.anchorMax = myRectTransform.anchorMin = new Vector2(finalPos.x, finalPos.y);
	}
}
