using UnityEngine;

public static class MathExt
{
    /// <summary>
    /// Signed angle in radians from one direction to another, counter-clockwise positive.
    /// </summary>
    public static float AngleSigned(Vector2 from, Vector2 to)
    {
        return Mathf.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y);
    }
}
