// Stand-in for the Unity engine: textures, sprites and audio clips (blank placeholders: nothing is drawn or played).
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		readonly Texture2D tex;
		public Sprite(Texture2D texture) { tex = texture; }
		public Texture2D texture { get { return tex; } }
		public Rect rect { get { return new Rect(0, 0, tex.width, tex.height); } }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(tex.width / 32f, tex.height / 32f, 0)); } }
		public float pixelsPerUnit { get { return 32f; } }
		/// <summary>
		/// Ignores rect and pivot, so the sprite always spans the whole texture at 32 pixels per
		/// unit; Unity crops to rect and defaults to 100.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(texture); }
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}
}
