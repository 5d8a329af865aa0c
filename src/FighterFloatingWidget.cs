/*
 * Pins a UI element on the HUD canvas over a fighter's head. Init reparents it to the canvas found
 * by tag and stores the 3D and HUD cameras, then each frame Reposition maps the head point plus
 * offset through the 3D camera's viewport into HUD camera space. Nothing moves until Init sets
 * setted, and SetNew3DCamera swaps the 3D camera on every live widget.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour that keeps a HUD widget placed over a fighter's head
/// </summary>
public class FighterFloatingWidget : MonoBehaviour
{
	public string hudCameraTag = "HudCamera";

	public bool setted { get; private set; }
	public Vector3 offset;

	AbstractFighter target;
	Camera camera3D;
	Camera camera2D;
	RectTransform myRectTransform;

	private void Awake()
	{
		setted = false;
		if (myRectTransform == null)
		{
			myRectTransform = GetComponent<RectTransform>();
		}
	}

	private void OnEnable()
	{
		// Only takes the main camera when a target exists and the camera has changed, so a widget
		// enabled before Init does nothing here.
		if (target != null && Camera.main != camera3D && Camera.main != null)
		{
			camera3D = Camera.main;
			Reposition();
		}
	}

	/// <summary>
	/// Init FighterFloatingWidget to follow the fighter's head position
	/// </summary>
	/// <param name="_fighter"></param>
	/// <param name="_offset"></param>
	public void Init(AbstractFighter _fighter, Vector3 _offset = default(Vector3))
	{
		if (myRectTransform == null)
		{
			myRectTransform = GetComponent<RectTransform>();
		}
		// Canvas lookup and reparenting run on the first Init only; later calls just retarget and
		// replace the offset.
		if (!setted)
		{
			camera3D = Camera.main;
			Canvas hudCanvas = GameObject.FindWithTag(hudCameraTag).GetComponent<Canvas>();

			myRectTransform.SetParent(hudCanvas.transform, false);

			camera2D = hudCanvas.worldCamera;
		}

		offset = _offset;
		setted = true;
		target = _fighter;

		Reposition();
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
		Vector3 headPoint = target.GetHeadPoint(false) + offset;

		Vector3 finalPos = camera3D.WorldToViewportPoint(headPoint);

		Vector3 uiPos = camera2D.ViewportToWorldPoint(finalPos);
		// finalPos.z still holds the depth from the 3D camera, so it is flattened to 0 rather than
		// placing the widget that far in front of the HUD camera.
		uiPos.z = 0;
		myRectTransform.position = uiPos;
	}

	public static void SetNew3DCamera(Camera _newCamera)
	{
		FighterFloatingWidget[] fighterFloatingWidgets = FindObjectsOfType<FighterFloatingWidget>();
		foreach (FighterFloatingWidget item in fighterFloatingWidgets)
		{
			item.camera3D = _newCamera;
		}
	}


}
