// Stand-in for the Unity engine's InputField (UnityEngine.UI): keeps its text (cut to characterLimit, shown in its
// text component, masked for passwords), raising onValueChanged when it changes and onEndEdit when editing ends.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public enum InputType
		{
			Standard = 0,
			AutoCorrect = 1,
			Password = 2
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		private string m_Text = string.Empty;
		private int m_CharacterLimit;
		private InputType m_InputType;
		private bool m_Focused;
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		public Text textComponent { get; set; }

		public Graphic placeholder { get; set; }

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public string text
		{
			get { return m_Text; }
			set { SetText(value); }
		}

		/// <summary>0 means no limit.</summary>
		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				SetText(m_Text);
			}
		}

		public InputType inputType
		{
			get { return m_InputType; }
			set
			{
				m_InputType = value;
				UpdateLabel();
			}
		}

		public bool isFocused
		{
			get { return m_Focused; }
		}

		/// <summary>
		/// Focus is taken at once here, so isFocused is true right away. Unity only marks the field
		/// to be activated on its next update, and isFocused stays false until then.
		/// </summary>
		public void ActivateInputField()
		{
			m_Focused = true;
		}

		public void DeactivateInputField()
		{
			if (!m_Focused)
				return;
			m_Focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		private void SetText(string value)
		{
			string v = value ?? string.Empty;
			if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
				v = v.Substring(0, m_CharacterLimit);
			if (m_Text == v)
				return;
			m_Text = v;
			UpdateLabel();
			m_OnValueChanged.Invoke(m_Text);
		}

		private void UpdateLabel()
		{
			if (textComponent != null)
				textComponent.text = m_InputType == InputType.Password ? new string('*', m_Text.Length) : m_Text;
			if (placeholder != null)
				placeholder.enabled = m_Text.Length == 0;
		}
	}
}
