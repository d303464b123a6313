// Stand-in for Unity's engine: UnityEngine.UI controls (Selectable, Button, InputField, Slider).
// The host clicks a Button with button.onClick.Invoke(); it types into an InputField by setting text and
// then calling onValueChange.Invoke(text).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		private Image m_Image;

		public bool interactable { get; set; } = true;

		// The Image the control tints; by default the one on the same object.
		public Image image
		{
			get { return m_Image != null ? m_Image : GetComponent<Image>(); }
			set { m_Image = value; }
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private OnChangeEvent m_OnValueChange = new OnChangeEvent();

		public string text { get; set; } = "";

		// True when the on-screen keyboard was closed with cancel; there is none here.
		public bool wasCanceled { get; private set; }

		public OnChangeEvent onValueChange
		{
			get { return m_OnValueChange; }
			set { m_OnValueChange = value; }
		}
	}

	public class Slider : Selectable
	{
		private float m_Value;
		private float m_MaxValue = 1f;

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; this.value = m_Value; }
		}

		// Kept within 0..maxValue.
		public float value
		{
			get { return m_Value; }
			set { m_Value = Math.Max(0f, Math.Min(value, m_MaxValue)); }
		}
	}
}
