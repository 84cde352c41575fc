// Scene-building helpers: UI objects with the inspector wiring the scripts expect (persistent calls).
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Ui
{
	public static GameObject Node(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Node(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>A button whose click calls target.method(args), as set in the inspector.</summary>
	public static Button Button(string name, Transform parent, UnityEngine.Object target, string method, params object[] args)
	{
		Button button = Node(name, parent, typeof(Image)).AddComponent<Button>();
		if (target != null) button.onClick.AddPersistentListener(target, method, args);
		return button;
	}

	/// <summary>A slider whose change calls target.method(value).</summary>
	public static Slider Slider(string name, Transform parent, UnityEngine.Object target, string method, float min = 0, float max = 1, bool whole = false)
	{
		Slider slider = Node(name, parent).AddComponent<Slider>();
		slider.minValue = min;
		slider.maxValue = max;
		slider.wholeNumbers = whole;
		if (target != null) slider.onValueChanged.AddPersistentListener(target, method);
		return slider;
	}

	/// <summary>An input field whose edits call target.method(text).</summary>
	public static InputField Input(string name, Transform parent, UnityEngine.Object target, string method)
	{
		InputField field = Node(name, parent, typeof(Image)).AddComponent<InputField>();
		if (target != null) field.onValueChanged.AddPersistentListener(target, method);
		return field;
	}

	/// <summary>A gladiator drawn in the UI: the body parts GladiatorSpriteManager dresses for an avatar and team;
	/// onImages copies each part to an Image (the end screen tints those).</summary>
	public static GladiatorSpriteManager Avatar(GameObject go, bool onImages)
	{
		GladiatorSpriteManager body = go.AddComponent<GladiatorSpriteManager>();
		Func<string, SpriteTileset> part = name =>
		{
			GameObject p = Node(name, go.transform, typeof(SpriteRenderer), typeof(Animator));
			if (onImages) p.AddComponent<Image>();
			SpriteTileset tileset = p.AddComponent<SpriteTileset>();
			tileset.DuplicateRenderToImageUI = onImages;
			return tileset;
		};
		body.tete = part("Tete");
		body.firetete = part("FireTete");
		body.torse = part("Torse");
		body.bras = part("Bras");
		body.epaule = part("Epaule");
		body.tshirt = part("TShirt");
		body.chemise = part("Chemise");
		body.bandana = part("Bandana");
		body.pantalon = part("Pantalon");
		return body;
	}
}
