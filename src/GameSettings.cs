/*
 * Static global values: a read-only isShow3DModel flag and two Z rotations.
 */
using UnityEngine;

public static class GameSettings
{
    public static readonly bool isShow3DModel = false;

    public static float rotateZ_c1 = -30f;
    public static float rotateZ_c2 = -60f;
}
