/*
 * Enables or disables the other MonoBehaviours on a UI element according to whether its rect
 * overlaps the ScrollRect's rect, widened by distanceMargin. The element's rect is first mapped
 * into the ScrollRect's local space. The check runs on every scroll value change, and in
 * LateUpdate whenever the watched item transform has moved. It acts only when visibility flips,
 * unless ForceRefresh forces it, and then raises OnShown with the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class ScrollAutoHideElement : MonoBehaviour
{
	public ScrollRect scroll;
	public float distanceMargin;
	bool shown;

	[SerializeField]
	private RectTransform m_itemTransform = null;

	Rect m_scrollRect;
	RectTransform tr;
	MonoBehaviour[] m_monoArray;
	Vector3? lastLocalPosition = null;

	public event Action<bool> OnShown;

	// Use this for initialization
	void Awake () 
	{
		shown = false;

		if (scroll == null) 
		{
			scroll = GetComponentInParent<ScrollRect> ();
		}

		scroll.onValueChanged.AddListener (OnScrollMoved);
		tr = transform as RectTransform;
		m_monoArray = GetComponents<MonoBehaviour> ();
	}

    IEnumerator Start()
    {
        // Waiting until the end of the first frame lets layout place the item before its baseline
        // position is recorded; LateUpdate does nothing until then.
        yield return new WaitForEndOfFrame();

        if (m_itemTransform != null)
        {
            lastLocalPosition = m_itemTransform.localPosition;
        }
    }

    void OnEnable()
	{
		// The widened scroll rect is cached on enable, so later size changes of the ScrollRect are
		// seen only after re-enabling.
		m_scrollRect = GetScrollRect ();
	}

	void OnDestroy()
	{
		// Unsubscribes from the scroll event without destroying the component, which is already
		// being destroyed.
		Remove (false);
	}

	void LateUpdate()
	{
        if (!lastLocalPosition.HasValue || m_itemTransform == null)
        {
            return;
        }

        Vector3 tempPosition = m_itemTransform.localPosition;

        if (!lastLocalPosition.HasValue || tempPosition != lastLocalPosition.Value)
        {
            lastLocalPosition = m_itemTransform.localPosition;
            ScrollRectUpdate(false);
        }
    }

	void OnScrollMoved(Vector2 _pos)
	{
		ScrollRectUpdate (false);
	}

	public void Remove(bool _destroy = true)
	{
		if (scroll != null) 
		{
			scroll.onValueChanged.RemoveListener (OnScrollMoved);
		}

		if (_destroy) 
		{
			Destroy (this);
		}
	}

	void ScrollRectUpdate(bool forced)
	{
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

		Rect tempRect = RectRelativeTo (tr, scroll.transform);
		bool tempShow = m_scrollRect.Overlaps (tempRect);

		if (forced || shown != tempShow) 
		{
			shown = tempShow;

			foreach (MonoBehaviour mono in m_monoArray) 
			{
				// LayoutElement is left enabled so the element keeps its size in the layout while
				// hidden.
				if (mono != this && mono.GetType() != typeof(LayoutElement) && mono != null) 
				{
					mono.enabled = shown;
				}
			}

			if (OnShown != null) 
			{
				OnShown (shown);
			}
		}
	}

	Rect GetScrollRect()
	{
		Rect tempRect = (scroll.transform as RectTransform).rect;
		// Example: a 400-wide scroll rect spanning -200..200 with margin 50 becomes -250..250.
		tempRect.xMin -= distanceMargin;
		tempRect.xMax += distanceMargin;
		tempRect.yMin -= distanceMargin;
		tempRect.yMax += distanceMargin;
		return tempRect;
	}

	Rect RectRelativeTo (RectTransform _from, Transform _to)
	{
		Vector3 a = new Vector2(_from.rect.xMin, _from.rect.yMin);
		Vector3 b = new Vector2(_from.rect.xMax, _from.rect.yMax);

		// Combined matrix maps points from the element's local space into the target transform's
		// local space; only the min and max corners are mapped.
		var m = _to.worldToLocalMatrix * _from.localToWorldMatrix;
		a = m.MultiplyPoint(a);
		b = m.MultiplyPoint(b);

		return new Rect() {
			xMin = a.x, yMin = a.y, xMax = b.x, yMax = b.y
		};
	}

	public void ForceRefresh()
	{
		ScrollRectUpdate (true);
	}
}
