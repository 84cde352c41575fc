/*
 * Extension helpers for Unity vectors: copies, 2D and 3D conversions that drop or supply z, and a
 * 2D direction turned into degrees from up.
 */
using UnityEngine;

public static class Extension{

	public static Vector3 Duplicate(this Vector3 original,float z)
	{
		return new Vector3(original.x,original.y,z);
	}

	public static Vector3 Duplicate(this Vector3 original)
	{
		return Duplicate (original, original.z);
	}

	public static Vector2 Duplicate(this Vector2 original)
	{
		return new Vector2(original.x,original.y);
	}

	public static Vector2 ToVector2 (this Vector3 original)
    {
        return new Vector2(original.x, original.y);
    }

    public static Vector3 ToVector3(this Vector2 original, float z = 0f)
    {
        return new Vector3(original.x, original.y, z);
    }

    /// <summary>
    /// Vector2.Angle gives 0 to 180. When the cross product's z is positive, as for (-1, 0), 90
    /// becomes 360 - 90 = 270, so angles run clockwise from up over 0 to 360, and simplisticAngle
    /// applies 360 - angle to every input.
    /// </summary>
    public static float ToAngle(this Vector2 target, bool simplisticAngle = false)
    {
        float angle = Vector2.Angle(Vector2.up, target.normalized);
        float result;
        if (simplisticAngle == true || Vector3.Cross(Vector2.up, target.normalized).z > 0)
        {
            result = 360 - angle;
        }
        else
        {
            result = angle;
        }
        return result;
    }
}
