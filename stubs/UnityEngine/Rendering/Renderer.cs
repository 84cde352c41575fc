// Stand-in for the Unity engine: renderers, meshes, materials and shaders (they keep their values and draw nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> builtIn = new Dictionary<string, Shader>();
		static readonly string[] builtInNames = { "Sprites/Default", "Sprites/Diffuse", "GUI/Text Shader", "UI/Default" };
		/// <summary>The built-in shader of that name (one object per name), else null.</summary>
		public static Shader Find(string name)
		{
			if (Array.IndexOf(builtInNames, name) < 0) return null;
			Shader s;
			if (!builtIn.TryGetValue(name, out s)) builtIn[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		public string sortingLayerName = "Default";
		public int sortingLayerID;
		public bool receiveShadows = true;
		[NonSerialized] bool materialInstanced;

		internal Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length > 0) sharedMaterials[0] = value; else sharedMaterials = new[] { value }; }
		}
		/// <summary>The renderer's own material: made on first use as a copy of the shared one (as Unity does).</summary>
		public Material material
		{
			get
			{
				if (!materialInstanced)
				{
					Material source = sharedMaterial;
					sharedMaterial = source != null ? new Material(source) { name = source.name + " (Instance)" } : new Material(Shader.Find(DefaultShader));
					materialInstanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; materialInstanced = true; }
		}
		internal virtual string DefaultShader { get { return "Sprites/Default"; } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public sealed class MeshRenderer : Renderer
	{
		internal override string DefaultShader { get { return "Sprites/Diffuse"; } }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f, endWidth = 1f;
		/// <summary>Removes the trail's points (there are none to draw here).</summary>
		public void Clear() { }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		/// <summary>Each vertex normal is the normalised sum of the faces' normals around it.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}
}
