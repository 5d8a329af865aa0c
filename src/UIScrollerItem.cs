using System;
using UnityEngine;

/// <summary>
/// One pooled row of a UIScrollRect. The scroller gives it an index to show and listens for its
/// size changes, expansion and selection through the callbacks it sets.
/// </summary>
public class UIScrollerItem : MonoBehaviour, IItemEventListener
{
	private RectTransform m_rectTransform;
	private int m_index = -1;
	/// <summary>
	/// The size the scroller last heard of; a row's size is reported when it changes, as the engine reports a
	/// rect's dimension change.
	/// </summary>
	private Vector2 m_reportedSize;
	private bool m_isSelected;
	private bool m_isExpanded;

	private Action<UIScrollerItem> m_dimensionChangedCallback;
	private Action<UIScrollerItem> m_expandCallback;
	private Action<int> m_selectCallback;

	public RectTransform RectTransform
	{
		get
		{
			if (m_rectTransform == null)
			{
				m_rectTransform = GetComponent<RectTransform>();
			}
			return m_rectTransform;
		}
	}

	/// <summary>
	/// Setting the index always refreshes the row, also with the same value, so data changes at
	/// that index are shown.
	/// </summary>
	public int Index
	{
		get { return m_index; }
		set
		{
			m_index = value;
			OnIndexChanged(value);
		}
	}

	public bool IsSelected { get { return m_isSelected; } }

	protected virtual void Awake()
	{
		m_reportedSize = RectTransform.sizeDelta;
		Setup();
	}

	public virtual void Setup()
	{
	}

	public void SetDimensionChangedCallback(Action<UIScrollerItem> _callback)
	{
		m_dimensionChangedCallback = _callback;
	}

	public void SetExpandCallback(Action<UIScrollerItem> _callback)
	{
		m_expandCallback = _callback;
	}

	public void SetSelectCallback(Action<int> _callback)
	{
		m_selectCallback = _callback;
	}

	/// <summary>
	/// Selects or deselects the row; a silent call does not tell the scroller.
	/// </summary>
	public void Select(bool _select, bool _silent = false)
	{
		m_isSelected = _select;

		if (!_silent && m_selectCallback != null)
		{
			m_selectCallback(m_index);
		}
	}

	/// <summary>
	/// Expanding tells the scroller, which may collapse the other rows.
	/// </summary>
	public void Expand(bool _expand)
	{
		if (m_isExpanded == _expand)
			return;

		m_isExpanded = _expand;

		if (_expand && m_expandCallback != null)
		{
			m_expandCallback(this);
		}

		OnDimensionsChanged();
	}

	public void ToggleSelected()
	{
		Select(!m_isSelected);
	}

	public void ToggleExpanded()
	{
		Expand(!m_isExpanded);
	}

	/// <summary>
	/// Subclasses fill the row for the new index (and may resize it) before calling the base,
	/// which tells the scroller to lay out the rows after it when the row's size changed.
	/// </summary>
	protected virtual void OnIndexChanged(int index)
	{
		if (RectTransform.sizeDelta != m_reportedSize)
		{
			OnDimensionsChanged();
		}
	}

	private void OnDimensionsChanged()
	{
		m_reportedSize = RectTransform.sizeDelta;
		if (m_dimensionChangedCallback != null)
		{
			m_dimensionChangedCallback(this);
		}
	}
}
