/*
 * Every frame it builds a string from values read off target GameObjects and writes it to the Text
 * on this object. A target's value comes from its first Slider or IComponentValue component, or is
 * 0 if it has neither. With useFormat, each value is scaled by multiplier and fills the format
 * placeholders in target order. With useValueToText, the rounded mean of the raw values can
 * replace that string with a matching entry's text. An empty result leaves the displayed text
 * unchanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public interface IComponentValue {
	/// <summary>
	/// The parameters array passed here has valueName as its only element.
	/// </summary>
	int GetComponentValue(object[] parameters);
}

public class SetTextFromValue : MonoBehaviour
{
	private Text component;

	public string valueName;
	public GameObject[] targets;

	[Header("Value to text")]
	public bool useValueToText;
	public ValueToText[] valueToTexts;

	[Header("Targets")]
	public int multiplier = 1;

	[Header("Format text")]
	public bool useFormat = true;
	public string format = "Valeur {0} ou {0:d} et texte fixe";
	
	[Serializable]
	public class ValueToText
	{
		public string text;
		public int value;
	}


	void Awake()
	{
		component = GetComponent<Text>();
	}

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		string finalString = string.Empty;

		if (useFormat)
		{
			List<string> values = new List<string>();

			for (int i = 0; i < targets.Length; i++)
			{
				// Placeholder {n} takes target n's value, so format must not reference an index of
				// targets.Length or more, or string.Format throws.
				values.Add((GetValue(targets[i]) * multiplier).ToString());
            }
			
			finalString = string.Format(format, values.ToArray());
        }

		if (useValueToText && targets.Length > 0)
		{
			// Get value
			float mean = 0;

			for (int i = 0; i < targets.Length; i++)
			{
				mean += GetValue(targets[i]);
			}

			// Example: raw values 2 and 3 give a mean of 2.5, and Mathf.RoundToInt rounds halves
			// to the even integer, so the value is 2.
			int value = Mathf.RoundToInt(mean / targets.Length);

			// converti value en string
			for (int i = 0; i < valueToTexts.Length; i++)
			{
				// There is no break, so with duplicate values the last matching entry wins; with
				// no match, the formatted string is kept.
				if (valueToTexts[i].value == value)
				{
					finalString = valueToTexts[i].text;
				}
			}
        }
		
		if (!string.IsNullOrEmpty(finalString))
		{
			OptimizationTool.SetText(component, finalString);
		}
	}

	private float GetValue(GameObject go)
	{
		Component[] comps = go.GetComponents<Component>();

		// Components are checked in GetComponents order, and the first Slider or IComponentValue
		// found decides the value.
		foreach (Component comp in comps)
		{
			if (comp is Slider)
			{
				return ((Slider)comp).value;
			}
			else if (comp is IComponentValue)
			{
				return ((IComponentValue)comp).GetComponentValue(new object[] { valueName });
            }
        }
		
		return 0;
	}
}
