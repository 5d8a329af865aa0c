// Stand-in for the Unity engine's RectTransform (UnityEngine): a Transform placed by a rectangle inside the parent's
// rectangle. Anchors, pivot, anchoredPosition and sizeDelta are kept; the local position, rect and offsets are
// computed from them and the parent's rect (a parent without a RectTransform counts as an empty rect).
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition = Vector2.zero;
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		Rect ParentRect
		{
			get
			{
				RectTransform p = m_Parent as RectTransform;
				return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
			}
		}

		/// <summary>Point in the parent's space that anchoredPosition is measured from.</summary>
		Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 min = pr.min + Vector2.Scale(pr.size, m_AnchorMin);
				Vector2 max = pr.min + Vector2.Scale(pr.size, m_AnchorMax);
				return min + Vector2.Scale(max - min, m_Pivot);
			}
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 p = AnchorReference + m_AnchoredPosition;
			return new Vector3(p.x, p.y, m_LocalPosition.z);
		}

		internal override void SetLocalPosition(Vector3 v)
		{
			m_LocalPosition = v;
			m_AnchoredPosition = new Vector2(v.x, v.y) - AnchorReference;
		}

		void Changed(Vector2 oldSize)
		{
			hasChanged = true;
			if (rect.size != oldSize && gameObject != null && gameObject.activeInHierarchy)
				gameObject.SendMessage("OnRectTransformDimensionsChange", SendMessageOptions.DontRequireReceiver);
		}

		public Vector2 anchoredPosition
		{
			get { return m_AnchoredPosition; }
			set { m_AnchoredPosition = value; hasChanged = true; }
		}

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
			set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; hasChanged = true; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { Vector2 old = rect.size; m_SizeDelta = value; Changed(old); }
		}

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { Vector2 old = rect.size; m_AnchorMin = value; Changed(old); }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { Vector2 old = rect.size; m_AnchorMax = value; Changed(old); }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; hasChanged = true; }
		}

		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 d = value - offsetMin;
				sizeDelta = m_SizeDelta - d;
				anchoredPosition = m_AnchoredPosition + Vector2.Scale(d, Vector2.one - m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 d = value - offsetMax;
				sizeDelta = m_SizeDelta + d;
				anchoredPosition = m_AnchoredPosition + Vector2.Scale(d, m_Pivot);
			}
		}

		/// <summary>The rectangle in local space: its size from the parent's size and the anchors plus sizeDelta, placed by the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		/// <summary>Fills corners with bottom-left, top-left, top-right, bottom-right in world space.</summary>
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
	}
}
