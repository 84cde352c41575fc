// Stand-in for the Unity engine: Random (seedable; Range's int form excludes max, float form includes it).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(12345);
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static float value { get { return (float)rng.NextDouble(); } }
		public static Vector2 insideUnitCircle
		{
			get { float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
		}
	}
}
