// The typed commands of the start: click, type, set, key, mouse, wait, show, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs text commands against the live scene objects and writes every result or error to the given
/// writer.
/// </summary>
public class Commands
{
	readonly TextWriter output;
	public Commands(TextWriter output) { this.output = output; }

	/// <summary>Runs one command line; false when it asks to quit.</summary>
	public bool Execute(string line)
	{
		// At most three words, so the third keeps its inner spaces: "type NameInput Big Bob" gives
		// field "NameInput" and text "Big Bob".
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		// Everything after the command word, spaces included, so click can name a button whose
		// name contains spaces.
		string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
		try
		{
			// A missing word throws IndexOutOfRangeException and a bad number FormatException;
			// both are caught below, so a bad line only prints a message. Numbers use the
			// invariant culture, so "0.5" takes a dot.
			switch (words[0])
			{
				case "click": Click(rest); break;
				case "type": Type(words[1], words.Length > 2 ? words[2] : ""); break;
				case "set": Set(words[1], words[2]); break;
				case "key": Input.Set(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)); break;
				case "mouse": Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0); break;
				case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
				case "show": Show(); break;
				case "quit": return false;
				default: output.WriteLine("unknown command: " + words[0]); break;
			}
		}
		catch (IndexOutOfRangeException) { output.WriteLine("missing argument: " + line); }
		catch (FormatException) { output.WriteLine("not a number: " + line); }
		// Every line except quit returns true, unknown and failing ones included.
		return true;
	}

	static GameObject Find(string name)
	{
		// Several objects can share a name; sorting active ones first makes an active match win,
		// and the stable sort keeps LiveObjects order among ties.
		return Engine.LiveObjects().Where(o => o.name == name).OrderByDescending(o => o.activeInHierarchy).FirstOrDefault();
	}

	void Click(string name)
	{
		GameObject go = Find(name);
		Button button = go == null ? null : go.GetComponent<Button>();
		if (button == null) { output.WriteLine("no button " + name); return; }
		// Hidden or non-interactable buttons are reported instead of invoked, as a player could
		// not click them.
		if (!go.activeInHierarchy || !button.interactable) { output.WriteLine("button " + name + " is not clickable"); return; }
		button.onClick.Invoke();
	}

	void Type(string name, string text)
	{
		GameObject go = Find(name);
		InputField field = go == null ? null : go.GetComponent<InputField>();
		if (field == null || !go.activeInHierarchy) { output.WriteLine("no input field " + name); return; }
		field.text = text;
		// onEndEdit is raised by hand so its listeners run as if the user had finished typing.
		field.onEndEdit.Invoke(text);
	}

	void Set(string name, string value)
	{
		GameObject go = Find(name);
		Slider slider = go == null ? null : go.GetComponent<Slider>();
		Toggle toggle = go == null ? null : go.GetComponent<Toggle>();
		// A slider wins when the object has both; a toggle is on only for "1" or "true", off for
		// anything else.
		if (slider != null) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
		else if (toggle != null) toggle.isOn = value == "1" || value == "true";
		else output.WriteLine("no slider or toggle " + name);
	}

	/// <summary>The active scene, the visible texts and the buttons that can be clicked.</summary>
	public void Show()
	{
		output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
		foreach (GameObject go in Engine.LiveObjects().Where(o => o.activeInHierarchy))
		{
			foreach (Text text in go.GetComponents<Text>())
				if (text.enabled && text.color.a > 0.01f && !string.IsNullOrEmpty(text.text)) output.WriteLine("text " + go.name + ": " + text.text.Replace("\n", " | "));
			foreach (Button button in go.GetComponents<Button>())
				if (button.enabled && button.interactable) output.WriteLine("button " + go.name);
		}
	}
}
