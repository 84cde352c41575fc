/*
 * Switches between two graphics levels: quality level 1 with camera effects on, or level 0 with
 * them off and light ranges and ambient intensity nudged. SetGraphicQuality stores the flag first,
 * since both update methods read IsGraphicHighQuality rather than taking it.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class GameOptions {

	public static bool IsGraphicHighQuality { get; private set; }

	public static void SetGraphicQuality(bool hiQuality, bool onLoadLevel) {
		GameOptions.IsGraphicHighQuality = hiQuality;
		QualitySettings.SetQualityLevel(hiQuality ? 1 : 0);

		UpdateCameraEffect(Camera.main);
		UpdateLights(onLoadLevel);
	}

	public static void UpdateCameraEffect(Camera camera) {
		if (camera.GetComponent<BloomOptimized>() != null) 					camera.GetComponent<BloomOptimized>().enabled = GameOptions.IsGraphicHighQuality;
		if (camera.GetComponent<ContrastEnhance>() != null) 					camera.GetComponent<ContrastEnhance>().enabled = GameOptions.IsGraphicHighQuality;
		if (camera.GetComponent<Tonemapping>() != null) 						camera.GetComponent<Tonemapping>().enabled = GameOptions.IsGraphicHighQuality;
		// This effect can only be switched off here; it stays off on high quality if it was
		// already disabled.
		if (camera.GetComponent<ColorCorrectionCurves>() != null) 				camera.GetComponent<ColorCorrectionCurves>().enabled = camera.GetComponent<ColorCorrectionCurves>().enabled && GameOptions.IsGraphicHighQuality;
		if (camera.GetComponent<VignetteAndChromaticAberration>() != null) 		camera.GetComponent<VignetteAndChromaticAberration>().enabled = GameOptions.IsGraphicHighQuality;
	}

	public static void UpdateLights(bool onLoadLevel) {
		// Scenes as loaded count as high quality, so nothing changes; every other call shifts each
		// light's range by one and ambient intensity by 0.1 relative to current values.
		if (onLoadLevel && GameOptions.IsGraphicHighQuality == true) {
			return;
		}

		Light[] lights = GameObject.FindObjectsOfType<Light>();
		foreach(Light light in lights) {
			light.range += GameOptions.IsGraphicHighQuality ? 1 : - 1;
		}

		if (RenderSettings.ambientLight.r < 0.999f) {
			RenderSettings.ambientIntensity += GameOptions.IsGraphicHighQuality ? -0.1f : 0.1f;
		}
	}
}
