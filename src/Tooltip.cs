/*
 * Positions a tooltip's RectTransform next to a target rectangle and keeps it inside the HUD
 * camera's view. Initialize must run first: it parents the tooltip to the canvas and computes the
 * usable view corners from the static screen margins. Show activates the object and starts
 * ShowCoroutine, which places the tooltip by its pivot and waits a frame for layout. The coroutine
 * then shifts the tooltip off the target and back inside the view, flipping the pivot when a side
 * overflows. The final shift is kept in Offset, and Hide raises OnHide so listeners can clean up.
 */
using UnityEngine;
using System.Collections;
using System;

public class Tooltip : MonoBehaviour {

	/// <summary>
	/// World-space gap kept from the view edge when the tooltip is pushed back inside it.
	/// </summary>
	public Vector2 cameraBorderOffset;

    /// <summary>
    /// Screen-pixel margins shared by all tooltips, trimmed from the screen edges when the view
    /// corners are computed.
    /// </summary>
    public static float LeftMargin { get; set; }
    public static float RigthMargin { get; set; }
    public static float TopMargin { get; set; }
    public static float BottomhMargin { get; set; }

	private Camera hudCamera;

	/// <summary>
	/// World-space corners of the usable view, set by UpdateCameraCorners.
	/// </summary>
	private Vector2 cameraBottomLeftCorner;

	private Vector2 cameraTopRightCorner;

    public bool showArrow = true;

	public CanvasGroup CanvasGroup { get; private set; }

	/// <summary>
	/// The world-space shift that ShowCoroutine subtracts from the position; the manager reads it
	/// to place the arrow.
	/// </summary>
	public Vector3 Offset { get; private set; }
    /// <summary>
    /// Set by Show and cleared by Hide; the manager does not show a tooltip again while this is
    /// set.
    /// </summary>
    public bool IsAlreadyOpened { get; private set; }

    private RectTransform myRectTransform;

    public event Action OnHide;

    /// <summary>
    /// Must run before Show, because it sets the rect transform and canvas group that ShowCoroutine
    /// uses.
    /// </summary>
    public void Initialize(Canvas _canvas) {

		if (_canvas != null) {

			hudCamera = _canvas.worldCamera;
		} else {

			hudCamera = null;
		}

		myRectTransform = GetComponent<RectTransform>();
		myRectTransform.SetParent(_canvas.transform);
		// Reparenting keeps the world scale, so the local scale is reset to one to match the
		// canvas.
		myRectTransform.localScale = Vector3.one;

		CanvasGroup = GetComponent<CanvasGroup>();

		UpdateCameraCorners();
	}

	/// <summary>
	/// The base version always returns this; placement happens later in the coroutine, so position
	/// and Offset are not final when it returns.
	/// </summary>
	public virtual Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation = null) {

        IsAlreadyOpened = true;

		bool activated = false;
		if (!gameObject.activeSelf) {

			gameObject.SetActive(true);
			activated = true;
		}

		// The coroutine starts only when the object is active in the scene or was just switched on
		// here.
		if (gameObject.activeInHierarchy || activated) {

			StartCoroutine(ShowCoroutine(_target, _offset, _toolTipPosition, _doAnimation));
		}

        return this;
	}

	public virtual IEnumerator ShowCoroutine(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation) {

		if (gameObject == null) yield break;
		if (_target == null) yield break;

		// A near-zero alpha keeps the tooltip invisible for the frame in which it is laid out and
		// measured.
		CanvasGroup.alpha = 0.01f;
		// The pivot set next decides which way the tooltip grows from this point; for example,
		// BottomLeft makes it extend up and to the right.
		myRectTransform.position = _target.position + new Vector3(_offset.x, _offset.y, 0f);

		ChangePivot(_toolTipPosition);

		// Waiting until the end of the frame lets layout size the tooltip before its corners are
		// read.
		yield return new WaitForEndOfFrame();

		CanvasGroup.alpha = 1f;
		// For both rectangles, corner 0 is bottom-left and corner 2 is top-right.
		var worldCorners = new Vector3[4];
		myRectTransform.GetWorldCorners(worldCorners);

		var targetWorldCorners = new Vector3[4];
		_target.GetWorldCorners(targetWorldCorners);

		if (_doAnimation != null) {
			_doAnimation();
		}

		Vector3 offset = Vector3.zero;

		// True when the two rectangles overlap on both axes.
		if (worldCorners[0].x < targetWorldCorners[2].x
			&& worldCorners[2].x > targetWorldCorners[0].x
			&& worldCorners[0].y < targetWorldCorners[2].y
			&& worldCorners[2].y > targetWorldCorners[0].y)
		{

			if (_toolTipPosition == ToolTipManager.TOOLTIP_POSITION.BottomCenter
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.BottomLeft
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.BottomRight)
			{

				// Example: a tooltip bottom at y 2 and a target top at 5 give offset.y −3;
				// subtracting it later lifts the tooltip by 3, so it starts at the target's top.
				offset.y += (worldCorners[0].y - targetWorldCorners[2].y);
			} else if (_toolTipPosition == ToolTipManager.TOOLTIP_POSITION.UpperCenter
					   || _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.UpperLeft
					   || _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.UpperRight)
			{

				offset.y += (worldCorners[2].y - targetWorldCorners[0].y);
			}

			if (_toolTipPosition == ToolTipManager.TOOLTIP_POSITION.BottomLeft
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.UpperLeft
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.MiddleLeft)
			{

				// Left-pivot positions move right until the left edge meets the target's right
				// edge; the right-pivot positions below move left in the same way.
				offset.x += (worldCorners[0].x - targetWorldCorners[2].x);
			} else if (_toolTipPosition == ToolTipManager.TOOLTIP_POSITION.BottomRight
					   || _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.UpperRight
					   || _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.MiddleRight)
			{

				offset.x += (worldCorners[2].x - targetWorldCorners[0].x);
			}
		}

		// Each overflow test uses the edge as it will be after the shift gathered so far.
		if ((worldCorners[0].x - offset.x) < cameraBottomLeftCorner.x) {

			if (_toolTipPosition == ToolTipManager.TOOLTIP_POSITION.MiddleRight
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.UpperRight
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.BottomRight)
			{

				ChangePivotHorizontalOverFlow(_toolTipPosition);
				// A right pivot grows leftward, so the pivot is mirrored and the tooltip jumps
				// right by the target's width plus the absolute x offset, landing on the other
				// side of the target.
				offset.x -= (targetWorldCorners[2].x - targetWorldCorners[0].x + Mathf.Abs(_offset.x));
			} else {

				// Otherwise it is pushed back in. Example with no earlier shift: a left edge at
				// −1, a view left of 0 and a border of 0.2 give offset.x −1.2, moving the tooltip
				// right so its left edge sits at 0.2.
				offset.x += (worldCorners[0].x - cameraBottomLeftCorner.x - cameraBorderOffset.x);
			}
		}

		if ((worldCorners[2].x - offset.x) > cameraTopRightCorner.x) {

			if (_toolTipPosition == ToolTipManager.TOOLTIP_POSITION.BottomLeft
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.MiddleLeft
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.UpperLeft)
			{

				ChangePivotHorizontalOverFlow(_toolTipPosition);
				// Mirror of the left case: a left pivot flips to its right form and the tooltip
				// jumps left by the target's width plus the absolute x offset.
				offset.x += (targetWorldCorners[2].x - targetWorldCorners[0].x + Mathf.Abs(_offset.x));
			} else {

				// Pushes the right edge back to the view's right edge minus the border.
				offset.x += (worldCorners[2].x - cameraTopRightCorner.x + cameraBorderOffset.x);
			}
		}

		if ((worldCorners[0].y - offset.y) < cameraBottomLeftCorner.y) {

			if (_toolTipPosition == ToolTipManager.TOOLTIP_POSITION.MiddleCenter
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.UpperCenter
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.BottomCenter)
			{

				// With true, UpperCenter and MiddleCenter get a BottomCenter pivot while
				// BottomCenter keeps its own, and the tooltip moves up by the target's height plus
				// the absolute y offset.
				ChangePivotVericalOverflow(_toolTipPosition, true);
				offset.y -= (targetWorldCorners[2].y - targetWorldCorners[0].y + Mathf.Abs(_offset.y));
			} else {

				// Subtracting offset.y makes this an assignment: offset.y becomes the bottom edge
				// minus the view bottom minus the border, replacing any earlier vertical shift.
				offset.y += (worldCorners[0].y - cameraBottomLeftCorner.y - cameraBorderOffset.y - offset.y);
			}
		}

		if ((worldCorners[2].y - offset.y) > cameraTopRightCorner.y) {

			if (_toolTipPosition == ToolTipManager.TOOLTIP_POSITION.MiddleCenter
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.UpperCenter
				|| _toolTipPosition == ToolTipManager.TOOLTIP_POSITION.BottomCenter)
			{

				// With false, BottomCenter and MiddleCenter get an UpperCenter pivot while
				// UpperCenter keeps its own, and the tooltip moves down by the target's height
				// plus the absolute y offset.
				ChangePivotVericalOverflow(_toolTipPosition, false);
				offset.y += (targetWorldCorners[2].y - targetWorldCorners[0].y + Mathf.Abs(_offset.y));
			} else {

				// As in the bottom case, this replaces offset.y with how far the top edge reaches
				// past the view top, plus the border.
				offset.y += (worldCorners[2].y - cameraTopRightCorner.y + cameraBorderOffset.y - offset.y);
			}

		}

		// The offset is subtracted, so positive values move the tooltip left or down.
		myRectTransform.position -= offset;
		Offset = offset;

        gameObject.SetActive(true);
	}

	/// <summary>
	/// Called from Initialize, so the corners reflect the screen size and margins at that moment.
	/// Without a canvas camera it borrows the camera of the city HUD canvas, else the map HUD's,
	/// whichever root is active. If no camera is found, the corners keep their previous values.
	/// </summary>
	private void UpdateCameraCorners() {

		if (hudCamera == null) {
			if (CityHud.Instance != null && CityHud.Instance.transform.root.gameObject.activeSelf) {
				var canvas = CityHud.Instance.GetComponent<Canvas>();
				if (canvas != null) {
					hudCamera = canvas.worldCamera;
				}
			} else if (MapHud.Instance != null && MapHud.Instance.transform.root.gameObject.activeSelf) {

				var canvas = MapHud.Instance.GetComponent<Canvas>();

				if (canvas != null) {
					hudCamera = canvas.worldCamera;
				}
			}
		} 

		if (hudCamera != null) {
			cameraBottomLeftCorner = hudCamera.ScreenToWorldPoint(new Vector3(LeftMargin, BottomhMargin, 0f));
			cameraTopRightCorner = hudCamera.ScreenToWorldPoint(new Vector3(Screen.width - RigthMargin, Screen.height - TopMargin, 0f));
		}
	}

	/// <summary>
	/// Left, center and right map to pivot x 0, 0.5 and 1; Bottom, Middle and Upper map to y 0, 0.5
	/// and 1.
	/// </summary>
	private void ChangePivot(ToolTipManager.TOOLTIP_POSITION _toolTipPosition) {

		Vector2 pivot = Vector2.zero;

		switch (_toolTipPosition) {

			case ToolTipManager.TOOLTIP_POSITION.BottomCenter:

				pivot = new Vector2(0.5f, 0f);	
				break;
			case ToolTipManager.TOOLTIP_POSITION.BottomLeft:

				pivot = new Vector2(0f, 0f);	
				break;
			case ToolTipManager.TOOLTIP_POSITION.BottomRight:

				pivot = new Vector2(1f, 0f);	
				break;
			case ToolTipManager.TOOLTIP_POSITION.MiddleCenter:

				pivot = new Vector2(0.5f, 0.5f);	
				break;
			case ToolTipManager.TOOLTIP_POSITION.MiddleLeft:

				pivot = new Vector2(0f, 0.5f);	
				break;
			case ToolTipManager.TOOLTIP_POSITION.MiddleRight:

				pivot = new Vector2(1f, 0.5f);	
				break;
			case ToolTipManager.TOOLTIP_POSITION.UpperCenter:

				pivot = new Vector2(0.5f, 1f);	
				break;
			case ToolTipManager.TOOLTIP_POSITION.UpperLeft:

				pivot = new Vector2(0f, 1f);	
				break;
			case ToolTipManager.TOOLTIP_POSITION.UpperRight:

				pivot = new Vector2(1f, 1f);	
				break;
		}

		myRectTransform.pivot = pivot;
	}

	/// <summary>
	/// When the flag is true, Upper and Middle positions move to the Bottom row; when it is false,
	/// Bottom and Middle positions move to the Upper row. Positions not listed leave the pivot as
	/// it is.
	/// </summary>
	private void ChangePivotVericalOverflow(ToolTipManager.TOOLTIP_POSITION _targetTooltipPosition, bool _overflowInTop) {

		if (_overflowInTop) {

			switch (_targetTooltipPosition) {

				case ToolTipManager.TOOLTIP_POSITION.UpperCenter:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.BottomCenter);
					break;

				case ToolTipManager.TOOLTIP_POSITION.UpperLeft:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.BottomLeft);
					break;

				case ToolTipManager.TOOLTIP_POSITION.UpperRight:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.BottomRight);
					break;

				case ToolTipManager.TOOLTIP_POSITION.MiddleCenter:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.BottomCenter);
					break;

				case ToolTipManager.TOOLTIP_POSITION.MiddleLeft:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.BottomLeft);
					break;

				case ToolTipManager.TOOLTIP_POSITION.MiddleRight:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.BottomRight);
					break;
			}
		} else {

			switch (_targetTooltipPosition) {

				case ToolTipManager.TOOLTIP_POSITION.BottomCenter:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.UpperCenter);
					break;

				case ToolTipManager.TOOLTIP_POSITION.BottomLeft:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.UpperLeft);
					break;

				case ToolTipManager.TOOLTIP_POSITION.BottomRight:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.UpperRight);
					break;

				case ToolTipManager.TOOLTIP_POSITION.MiddleCenter:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.UpperCenter);
					break;

				case ToolTipManager.TOOLTIP_POSITION.MiddleLeft:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.UpperLeft);
					break;

				case ToolTipManager.TOOLTIP_POSITION.MiddleRight:
					ChangePivot(ToolTipManager.TOOLTIP_POSITION.UpperRight);
					break;
			}
		}
	}

	/// <summary>
	/// Swaps left and right pivots within the same row; center positions leave the pivot unchanged.
	/// </summary>
	private void ChangePivotHorizontalOverFlow(ToolTipManager.TOOLTIP_POSITION _targetTooltipPosition) {

		switch (_targetTooltipPosition) {

			case ToolTipManager.TOOLTIP_POSITION.MiddleRight:
				ChangePivot(ToolTipManager.TOOLTIP_POSITION.MiddleLeft);
				break;

			case ToolTipManager.TOOLTIP_POSITION.BottomRight:
				ChangePivot(ToolTipManager.TOOLTIP_POSITION.BottomLeft);
				break;

			case ToolTipManager.TOOLTIP_POSITION.UpperRight:
				ChangePivot(ToolTipManager.TOOLTIP_POSITION.UpperLeft);
				break;

			case ToolTipManager.TOOLTIP_POSITION.MiddleLeft:
				ChangePivot(ToolTipManager.TOOLTIP_POSITION.MiddleRight);
				break;

			case ToolTipManager.TOOLTIP_POSITION.BottomLeft:
				ChangePivot(ToolTipManager.TOOLTIP_POSITION.BottomRight);
				break;

			case ToolTipManager.TOOLTIP_POSITION.UpperLeft:
				ChangePivot(ToolTipManager.TOOLTIP_POSITION.UpperRight);
				break;
		}
	}

	/// <summary>
	/// Deactivating the object and stopping coroutines cancels any placement still pending; OnHide
	/// then lets the manager hide its arrow. The animation flag is not used here.
	/// </summary>
	public virtual void Hide(bool _withAnimation) {

        IsAlreadyOpened = false;
        gameObject.SetActive(false);

        StopAllCoroutines();

        if (OnHide != null) {
            OnHide();
        }
	}
}
