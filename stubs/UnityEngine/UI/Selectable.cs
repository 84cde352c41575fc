// Stand-in for the Unity engine: UI controls (Selectable, Button, Slider, Toggle, InputField) with their values and events.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	/// <summary>A click is onClick.Invoke() on an active, interactable button (the host does it).</summary>
	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] float minValueField;
		[SerializeField] float maxValueField = 1f;
		[SerializeField] bool wholeNumbersField;
		[SerializeField] float valueField;

		public float minValue { get { return minValueField; } set { minValueField = value; Set(valueField); } }
		public float maxValue { get { return maxValueField; } set { maxValueField = value; Set(valueField); } }
		public bool wholeNumbers { get { return wholeNumbersField; } set { wholeNumbersField = value; Set(valueField); } }
		/// <summary>Clamped to [minValue, maxValue], rounded when wholeNumbers; a change fires onValueChanged.</summary>
		public float value { get { return valueField; } set { Set(value); } }

		void Set(float input)
		{
			float v = Mathf.Clamp(input, minValueField, maxValueField);
			if (wholeNumbersField) v = Mathf.Round(v);
			if (v == valueField) return;
			valueField = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool isOnField = true;
		/// <summary>A change fires onValueChanged.</summary>
		public bool isOn
		{
			get { return isOnField; }
			set { if (isOnField == value) return; isOnField = value; onValueChanged.Invoke(value); }
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		/// <summary>Fired when editing ends (the host's typing does it).</summary>
		public SubmitEvent onEndEdit = new SubmitEvent();
		[SerializeField] string textField = "";
		/// <summary>A change fires onValueChanged.</summary>
		public string text
		{
			get { return textField; }
			set { value = value ?? ""; if (textField == value) return; textField = value; onValueChanged.Invoke(value); }
		}
	}
}
