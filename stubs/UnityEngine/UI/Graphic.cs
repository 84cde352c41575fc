// Stand-in for the Unity engine: UI graphics (Graphic, Text, Image): they keep what is set on them and draw nothing.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		static Material defaultGraphicMaterial;
		public Color color = Color.white;
		[SerializeField] Material materialField;

		/// <summary>The material set on it, else the shared default UI material (as Unity shares it).</summary>
		public Material material
		{
			get
			{
				if (materialField != null) return materialField;
				if (defaultGraphicMaterial == null) defaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
				return defaultGraphicMaterial;
			}
			set { materialField = value; }
		}
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		float fillAmountField = 1f;
		public float fillAmount { get { return fillAmountField; } set { fillAmountField = Mathf.Clamp01(value); } }
	}
}
