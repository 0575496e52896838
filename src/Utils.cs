using UnityEngine;

public static class Utils
{
    /// <summary>
    /// The heading in degrees on the x/z plane: 0 along +z, 90 along +x.
    /// </summary>
    public static float GetAngle(Vector2 direction)
    {
        return Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;
    }
}
