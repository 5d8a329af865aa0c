/*
 * Base for UI widgets that follow a world-space target. Each frame it projects the target through
 * the main camera to screen space and then into the HUD canvas camera's space. It scales the
 * widget by a curve of the target's screen depth. Subclasses override Open and Close and call
 * base.Open to attach a target.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using Reborn.UIManaging;

public class GFFUIFloat : MonoBehaviour 
{
	public AnimationCurve zoomModifier;
	public Vector3 offset3D;
	public Vector2 offset2D;
	public bool isTop;

	public bool floating = true;
	public bool autoOffsetBuilding = true;

	protected RectTransform myRectTransform;
	protected Transform target;
	protected Camera mainCamera;
    protected Camera uiCamera;
    protected Vector3 originalScale = Vector3.one;
	private bool initialized;

	/// <summary>
	/// Static, so one value is shared by every widget.
	/// </summary>
	protected static float m_nextClick;
	public static float NextClick   
	{
		get{ return m_nextClick; }
		set{m_nextClick = value;}
	}

	protected virtual void Awake()
	{
		myRectTransform = GetComponent<RectTransform>();
        originalScale = myRectTransform.localScale;

        // Uses the world camera of the first object tagged HudCamera that has a Canvas.
        foreach (var sGo in GameObject.FindGameObjectsWithTag("HudCamera"))
        {
            var canvasC = sGo.GetComponent<Canvas>();

            if (canvasC != null)
            {
                uiCamera = canvasC.worldCamera;
                break;
            }
        }

		// Hides the widget on its first Awake unless Open has already run and set initialized.
		if (!initialized)
		{
			gameObject.SetActive(false);
			initialized = true;
		}

		if(floating)
		{
			// Floating widgets turn off masking on all child graphics so parent masks do not clip
			// them.
			var graphics = GetComponentsInChildren<MaskableGraphic>();
			foreach(var graph in graphics)
			{
				graph.maskable = false;
			}
		}
	}

	public virtual void Open(Transform _target)
	{
		initialized = true;

		// A floating widget needs a target; a non-floating one may open without a target.
		if (_target == null && floating)
		{
			return;
		}

		gameObject.SetActive(true);		
		var building = _target != null ? _target.GetComponent<Building>() : null;

		// Offsets that are zero stay zero, and the others are overwritten from the building
		// footprint. With isTop, xSize 5 gives x = 4 and xSize 2 gives 2 (minimum 2). Otherwise,
		// xSize 5 gives -5 and xSize 1 gives -2 (maximum -2).
		if (building != null && autoOffsetBuilding)
		{
			if (isTop)
			{
				if (offset3D.x != 0)
				{
					offset3D.x = Mathf.Clamp(building.xSize - 1, 2, float.MaxValue);
				}

				if (offset3D.z != 0)
				{
					offset3D.z = Mathf.Clamp(building.ySize - 1, 2, float.MaxValue);
				}
			}
			else
			{
				if (offset3D.x != 0)
				{
					offset3D.x = Mathf.Clamp(-building.xSize, float.MinValue, -2);
				}

				if (offset3D.z != 0)
				{
					offset3D.z = Mathf.Clamp(-building.ySize, float.MinValue, -2);
				}
			}
		}

		this.target = _target;
		mainCamera = ScreenResolutionChanger.RtCamera;

		if (floating)
		{
			PlaceWidgetOver3DElement(target);
		}
	}

	public virtual void Close()
	{
	}

	protected virtual void Update()
	{
		if (floating && target != null)
		{
			PlaceWidgetOver3DElement(target);
		}
	}

	/// <summary>
	/// Cameras and the RectTransform are looked up lazily, and placement is skipped until all three
	/// exist.
	/// </summary>
	private void PlaceWidgetOver3DElement(Transform _target)
	{
		if (mainCamera == null)
		{
			mainCamera = ScreenResolutionChanger.RtCamera;
		}

        if (uiCamera == null)
        {
            var huds = GameObject.FindGameObjectWithTag("HudCamera");
            if (huds != null)
            {
                uiCamera = huds.GetComponent<Canvas>().worldCamera;
            }
        }

        if (myRectTransform == null)
        {
            myRectTransform = GetComponent<RectTransform>();
        }

        if (mainCamera == null || uiCamera == null || myRectTransform == null)
        {
	        return;
        }

		// The z of the screen point is the depth from the main camera, and it drives the zoom
		// curve below.
		Vector3 pos = mainCamera.WorldToScreenPoint(_target.position + offset3D);
		myRectTransform.position = uiCamera.ScreenToWorldPoint(pos) + new Vector3(offset2D.x, offset2D.y, 0.0f);

        var zoomSize = zoomModifier.Evaluate(pos.z);

		var lp = myRectTransform.localPosition;
		// Local z is set to 0 so the widget stays on its canvas plane, whatever depth
		// ScreenToWorldPoint produced.
		lp.z = 0.0f;
		myRectTransform.localPosition = lp;

        myRectTransform.localScale = originalScale * zoomSize;
	}
}
