/*
 * Snaps a horizontal scroll view to the nearest of a set of content x positions once input has
 * been released for a quarter second, pulling it there with a spring applied to the ScrollRect
 * velocity. Both the snap and drags report the nearest index to an IScrollIndex parent whenever
 * that index changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class UIScrollRectSnap : MonoBehaviour, IDragHandler {
	private const float SNAP_TIMER = 0.25f;

	[SerializeField]
	private RectTransform content;
	[SerializeField]
	private float[] snappingPoints;
    private IScrollIndex rootWindow;

	[SerializeField]
	private float springConstant = 0.5f;

	[SerializeField]
	private float damping = 0.15f;

	/// <summary>
	/// -1 matches no index, so the first nearest point found is always reported.
	/// </summary>
	private int lastIndex = -1;

	private ScrollRect scrollRect;
	private float lastScreenTouch;
	private bool hasRootWindow;

	private void Start() {
		scrollRect = GetComponent<ScrollRect>();
        rootWindow = GetComponentInParent<IScrollIndex>();
        hasRootWindow = (rootWindow != null);
	}
		
	private void LateUpdate() {
		if(Input.GetMouseButton(0)) {
			// Unscaled time keeps this timer running while timeScale is 0.
			lastScreenTouch = Time.unscaledTime;
		}else if (Time.unscaledTime - lastScreenTouch > SNAP_TIMER) {
			AutoSnap();
		}

	}

	/// <summary>
	/// Out-of-range indices are ignored; the jump is immediate and keeps the current y.
	/// </summary>
	public void SnapToIndex(int index) {
		if(index >= 0 && index < snappingPoints.Length) { 
			content.anchoredPosition = new Vector2 (snappingPoints [index], content.anchoredPosition.y);
		}
	}

	private void AutoSnap() {

		int index = 0; 
		float closest = 0;

		float minDistance = float.MaxValue;

		float currentC = content.anchoredPosition.x;
		int i;
		// A strict comparison keeps the earlier point on a tie; with no points, the target stays 0
		// and index 0 is reported.
		for (i = 0; i < snappingPoints.Length; i++) {
			float dist = Mathf.Abs(currentC - snappingPoints[i]);
			if (dist < minDistance) {
				index = i;
				minDistance = dist;
				closest = snappingPoints[i];
			}
		}

		//Spring physic
		float velocityX = scrollRect.velocity.x;
		// Spring step: with target 100, x 60, velocity 10, constant 0.5 and damping 0.15, the new
		// velocity is 10 + 20 - 1.5 = 28.5.
		velocityX += ((closest - currentC) * springConstant) - velocityX * damping;

		// Vertical velocity is zeroed on every snapping frame.
		scrollRect.velocity = new Vector2 (velocityX, 0);

		if(lastIndex != index) {
			lastIndex = index;
            if (hasRootWindow) { 
                rootWindow.OnScrollChangeIndex(index);
            }
		}
	}

	/// <summary>
	/// Dragging only updates the reported index and moves nothing.
	/// </summary>
	public void OnDrag(PointerEventData eventData) {
        int index = 0;

        float current = content.anchoredPosition.x;
        float minDistance = float.MaxValue;
        for (int i = 0; i < snappingPoints.Length; i++) {
            float dist = Mathf.Abs(current - snappingPoints[i]);
            if (dist < minDistance) {
                index = i;
                minDistance = dist;
            }
        }

        if (lastIndex != index) {
            lastIndex = index;
            if (hasRootWindow) { 
                rootWindow.OnScrollChangeIndex(index);
            }
        }
    }
}
