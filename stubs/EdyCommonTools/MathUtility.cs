// Plain stand-in for the vehicle-physics package's common tools (EdyCommonTools): vector math.
using UnityEngine;

namespace EdyCommonTools
{
    public static class MathUtility
    {
        /// <summary>Projects point onto the plane through origin with the given normal.</summary>
        public static Vector3 ClosestPointOnPlane(Vector3 origin, Vector3 normal, Vector3 point)
        {
            Vector3 n = normal.normalized;
            return point - n * Vector3.Dot(point - origin, n);
        }
    }
}
