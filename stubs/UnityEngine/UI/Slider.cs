// Stand-in for the Unity engine's Slider (UnityEngine.UI): a value kept between minValue and maxValue, raising
// onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		private float m_MinValue;
		private float m_MaxValue = 1f;
		private float m_Value;
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public RectTransform fillRect { get; set; }

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				m_MinValue = value;
				Set(m_Value);
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				m_MaxValue = value;
				Set(m_Value);
			}
		}

		public virtual float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(m_MinValue, m_MaxValue))
					return 0f;
				return Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value);
			}
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		private void Set(float input)
		{
			// The fill is never redrawn here, unlike Unity, which moves fillRect's anchors from
			// normalizedValue whenever the value is set.
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_Value == v)
				return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}
}
