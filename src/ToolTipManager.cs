/*
 * Shows tooltips on a HUD canvas and points one shared arrow at them. Each tooltip prefab is
 * instantiated once, pooled by prefab and reused on later calls, and a tooltip that is already
 * open is returned as it is. After a new show, a coroutine waits two end-of-frames and places the
 * arrow from the tooltip's final position and Offset. A handler on the tooltip's OnHide hides the
 * arrow again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ToolTipManager : MonoBehaviour {

	public enum TOOLTIP_POSITION {	UpperLeft,	UpperCenter, 	UpperRight, 
									MiddleRight, 	MiddleCenter, 	MiddleLeft, 
									BottomLeft, 	BottomCenter,	BottomRight};


	public Canvas canvas;


	public RectTransform arrow;

	private static ToolTipManager instance;

	/// <summary>
	/// Lazily falls back to the ToolTipManager on the city HUD, then on the map HUD, taking
	/// whichever has an active root; it can still return null.
	/// </summary>
	public static ToolTipManager Instance {

		get {

			if (instance == null) {
				
				if (CityHud.Instance != null && CityHud.Instance.transform.root.gameObject.activeSelf) {
					instance = CityHud.Instance.GetComponent<ToolTipManager>();
				} else if (MapHud.Instance != null && MapHud.Instance.transform.root.gameObject.activeSelf) {
					instance = MapHud.Instance.GetComponent<ToolTipManager>();
				}
			}

			return instance;
		}
	}

	/// <summary>
	/// Maps each prefab to its single live copy, so showing the same prefab twice never creates a
	/// second instance.
	/// </summary>
	private Dictionary<Tooltip, Tooltip> pool = new Dictionary<Tooltip, Tooltip>();

	void Awake() {

		if (instance == null) {

			instance = this;
		}

		// Replaces the assigned prefab with a hidden copy parented under this object, so one arrow
		// serves every tooltip.
		arrow = Instantiate(arrow);
		arrow.transform.SetParent(transform, false);
         arrow.gameObject.SetActive(false);

        canvas = GetComponent<Canvas>();
	}

    void OnDestroy() {

        if (instance == this) {
            instance = null;
        }
    }

    void OnEnable() {

        if (instance == null)
            instance = this;
    }

    void OnDisable() {

        if (instance == this) {
            instance = null;
        }
    }

	public Tooltip ShowToolTip(Tooltip _tooltip, RectTransform _target, Vector2 _offset, TOOLTIP_POSITION _toolTipPosition) {

		Tooltip selectedTooltip = null;

		// On first use of a prefab, a copy is instantiated and initialized against this manager's
		// canvas.
		if (!pool.ContainsKey(_tooltip)) {

			var tooltipCopy = Instantiate(_tooltip);
			pool.Add(_tooltip, tooltipCopy);

			tooltipCopy.Initialize(canvas);

			selectedTooltip = tooltipCopy;
		} else {

			selectedTooltip = pool[_tooltip];
		}

		// A tooltip that is still open is returned without being shown again or getting a second
		// hide handler.
		if (!selectedTooltip.IsAlreadyOpened) {
			// A tooltip with nothing to show returns null: it gets no arrow and is not returned.
			if (selectedTooltip.Show(_target, _offset, _toolTipPosition, null) == null) {
				return null;
			}

			if (selectedTooltip.showArrow) {
				StartCoroutine(DelayedPlaceArrow(selectedTooltip));
			}

			// The handler removes itself from OnHide, so each show adds one subscription;
			// StopAllCoroutines also cancels an arrow placement still pending.
			Action hideDelegate = null;
			hideDelegate = () =>
			{
				arrow.gameObject.SetActive(false);
				StopAllCoroutines();

				selectedTooltip.OnHide -= hideDelegate;
			};

			selectedTooltip.OnHide += hideDelegate;
		}

		return selectedTooltip;
	}

	private IEnumerator DelayedPlaceArrow(Tooltip _tooltip) { 

		// Show starts the tooltip's layout coroutine, which sets its final position and Offset at
		// the end of the first frame; the second wait makes the arrow read those values
		// afterwards.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		arrow.anchoredPosition3D = _tooltip.GetComponent<RectTransform>().anchoredPosition3D;

        var pivot = _tooltip.GetComponent<RectTransform>().pivot;

		// Pivots centered on x, MiddleCenter included, slide the arrow horizontally and turn it
		// 180 degrees when Offset.y is zero or more. Corner pivots match neither branch and keep
		// the copied position and the previous rotation.
		if (pivot.x == 0.5f) {

			arrow.transform.position += new Vector3(_tooltip.Offset.x, 0f, 0f);

			var offset = _tooltip.Offset;

			if (offset.y >= 0) {

				arrow.transform.rotation = Quaternion.Euler(new Vector3(0f,0f,180f));
			} else {

				arrow.transform.rotation = Quaternion.identity;
			}

		} else if (pivot.y == 0.5f) {

			// Middle-left and middle-right pivots slide the arrow vertically and turn it 90
			// degrees for an Offset.x of zero or more, 270 otherwise.
			arrow.transform.position += new Vector3(0f, _tooltip.Offset.y, 0f);

			if (_tooltip.Offset.x >= 0) {

				arrow.transform.rotation = Quaternion.Euler(new Vector3(0f,0f,90f));
			} else {

				arrow.transform.rotation = Quaternion.Euler(new Vector3(0f,0f,270f));
			}
		}

		arrow.gameObject.SetActive(true);
		// The tooltips are parented to the canvas on this same object, so being last among
		// siblings draws the arrow above them.
		arrow.transform.SetAsLastSibling();
	}
}
