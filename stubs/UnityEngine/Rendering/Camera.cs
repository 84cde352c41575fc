// Stand-in for the Unity engine: Camera (orthographic screen, viewport and world conversions; renders nothing).
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The first enabled camera tagged "MainCamera" in the live scenes, else null.</summary>
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}
		public float aspect { get { return Screen.height > 0 ? Screen.width / (float)Screen.height : 1f; } }

		// Camera space: x right, y up, z the distance in front of the camera along its forward axis.
		Vector3 ViewportToCamera(Vector3 v)
		{
			return new Vector3((v.x * 2f - 1f) * orthographicSize * aspect, (v.y * 2f - 1f) * orthographicSize, v.z);
		}
		Vector3 CameraToViewport(Vector3 c)
		{
			return new Vector3(c.x / (orthographicSize * aspect) * 0.5f + 0.5f, c.y / orthographicSize * 0.5f + 0.5f, c.z);
		}
		Vector3 CameraToWorld(Vector3 c) { return transform.position + transform.rotation * c; }
		Vector3 WorldToCamera(Vector3 w) { return Quaternion.Inverse(transform.rotation) * (w - transform.position); }

		public Vector3 ViewportToWorldPoint(Vector3 position) { return CameraToWorld(ViewportToCamera(position)); }
		public Vector3 WorldToViewportPoint(Vector3 position) { return CameraToViewport(WorldToCamera(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}
}
