// Stand-in for the Unity engine: TextMesh and fonts (keep their values, draw nothing).
namespace UnityEngine
{
	public sealed class Font : Object { }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	/// <summary>3D text; like Unity's it comes with a MeshRenderer.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public float characterSize = 1f;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public bool richText = true;
		public float tabSize = 4f;
		public float lineSpacing = 1f;
		public float offsetZ;
	}
}
