/*
 * Per-axis minimum and maximum of two vectors, used to build box corners; e.g. (1,5,2) and (3,0,2)
 * give min (1,0,2) and max (3,5,2).
 */
using ABB.Robotics.Math;

namespace VisualSafeMove2Common.Extensions
{
    public static class Vector3Extensions
    {
        public static Vector3 ElementMin(this Vector3 a, Vector3 b)
        {
            return new Vector3(System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y), System.Math.Min(a.z, b.z));
        }

        public static Vector3 ElementMax(this Vector3 a, Vector3 b)
        {
            return new Vector3(System.Math.Max(a.x, b.x), System.Math.Max(a.y, b.y), System.Math.Max(a.z, b.z));
        }
    }
}
