using UnityEngine;

/// <summary>
/// 2D helpers on the X and Y components; Z of a result is 0. Vector3 is a struct, so each returns
/// the new vector.
/// </summary>
public static class CalcHelper
{
    /// <summary>
    /// The vector turned by 90°. For example, (1, 0) gives (0, 1).
    /// </summary>
    public static Vector3 Orthogonal(Vector3 v)
    {
        return new Vector3(-v.y, v.x, 0);
    }

    public static float Length2(Vector3 v)
    {
        return Mathf.Sqrt(v.x * v.x + v.y * v.y);
    }

    public static Vector3 Scale(Vector3 v, float k)
    {
        return new Vector3(v.x * k, v.y * k, 0);
    }

    /// <summary>
    /// A zero vector stays zero.
    /// </summary>
    public static Vector3 Normalise2(Vector3 v)
    {
        var len = Length2(v);
        if (len == 0)
        {
            return new Vector3(0, 0, 0);
        }
        return new Vector3(v.x / len, v.y / len, 0);
    }
}
