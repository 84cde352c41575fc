// Stand-in for the standard assets' camera image effects: components that keep their settings and change no image.
namespace UnityStandardAssets.ImageEffects
{
	using UnityEngine;

	public class BloomOptimized : MonoBehaviour { }
	public class ContrastEnhance : MonoBehaviour { }
	public class Tonemapping : MonoBehaviour { }

	public class ColorCorrectionCurves : MonoBehaviour
	{
		public float saturation = 1f;
		public AnimationCurve redChannel = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		public AnimationCurve greenChannel = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		public AnimationCurve blueChannel = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	}

	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity;
	}
}
