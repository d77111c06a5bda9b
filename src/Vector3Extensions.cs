/*
 * Drops z from a Vector3, keeping x and y as a Vector2.
 */
using UnityEngine;

public static class Vector3Extensions
{
    public static Vector2 xy(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
}
