// Stand-in for the Unity engine's Dropdown (UnityEngine.UI): a list of options and the chosen index; setting value
// (kept within the options) shows the option in captionText and raises onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		public class DropdownItem : MonoBehaviour
		{
			public Toggle toggle { get; set; }
		}

		[Serializable]
		public class OptionData
		{
			public string text { get; set; }
			public Sprite image { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		private List<OptionData> m_Options = new List<OptionData>();
		private int m_Value;
		private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public Text captionText { get; set; }

		public List<OptionData> options
		{
			get { return m_Options; }
			set
			{
				m_Options = value ?? new List<OptionData>();
				RefreshShownValue();
			}
		}

		public DropdownEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>Ignored while there are no options, as the engine does.</summary>
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0)
					return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		/// <summary>
		/// Only the caption text is set here. Unity's RefreshShownValue also sets the caption
		/// image's sprite and whether it is enabled.
		/// </summary>
		public void RefreshShownValue()
		{
			if (captionText == null)
				return;
			if (m_Value >= 0 && m_Value < m_Options.Count)
				captionText.text = m_Options[m_Value].text ?? string.Empty;
			else
				captionText.text = string.Empty;
		}

		public void AddOptions(List<OptionData> options)
		{
			m_Options.AddRange(options);
			RefreshShownValue();
		}

		public void AddOptions(List<string> options)
		{
			foreach (string s in options)
				m_Options.Add(new OptionData { text = s });
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		protected virtual GameObject CreateDropdownList(GameObject template)
		{
			return Instantiate(template);
		}

		protected virtual DropdownItem CreateItem(DropdownItem itemTemplate)
		{
			return Instantiate(itemTemplate);
		}
	}
}
