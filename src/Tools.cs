using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Small helpers shared by gameplay and UI code. Angles are the ones of Extension.ToAngle(false):
/// degrees from up, going clockwise (right is 90).
/// </summary>
public static class Tools
{
    /// <summary>
    /// Z rotation of (offset - angle of direction): with 360 a sprite drawn pointing up faces
    /// direction, with 180 it faces the other way.
    /// </summary>
    public static Quaternion GetQuaternion2DFromDirection(Vector2 direction, float offset)
    {
        return Quaternion.Euler(0f, 0f, offset - direction.ToAngle(false));
    }

    /// <summary>
    /// Unit vector for an angle, the inverse of Extension.ToAngle(false): 0 is up, 90 is right.
    /// </summary>
    public static Vector2 GetVectorDirectionFromAngle(this float angle)
    {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Sin(rad), Mathf.Cos(rad));
    }

    /// <summary>
    /// World size of the object's collider, zero when it has none.
    /// </summary>
    public static Vector2 GetCollisionSize(GameObject go)
    {
        Collider2D collider = go.GetComponent<Collider2D>();
        if (collider == null)
        {
            return Vector2.zero;
        }
        return collider.bounds.size;
    }

    /// <summary>
    /// One of the values of the enum T, each with the same chance.
    /// </summary>
    public static T GetRandom<T>()
    {
        Array values = Enum.GetValues(typeof(T));
        return (T)values.GetValue(UnityEngine.Random.Range(0, values.Length));
    }

    /// <summary>
    /// "RRGGBB" in upper case, without '#', for rich text colour tags.
    /// </summary>
    public static string ColorToHex(this Color color)
    {
        return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
    }

    private static int ToByte(float value)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(value) * 255f);
    }

    /// <summary>
    /// Puts the canvas at from, then eases its anchored position toward to each frame (a larger
    /// speed arrives sooner) and ends exactly on it.
    /// </summary>
    public static IEnumerator MoveCanvasSmoothly(RectTransform rt, Vector2 from, Vector2 to, float speed)
    {
        rt.anchoredPosition = from;
        while (Vector2.Distance(rt.anchoredPosition, to) > 0.5f)
        {
            yield return null;
            rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, to, Mathf.Clamp01(Time.deltaTime * speed));
        }
        rt.anchoredPosition = to;
    }
}
