// Plain stand-in for the vehicle-physics package's common tools (EdyCommonTools): quaternion helpers.
using System;
using UnityEngine;

namespace EdyCommonTools
{
    public static class QuaternionUtils
    {
        /// <summary>
        /// Signed roll about the forward axis in degrees, -180..180, the z angle of the engine's
        /// Z-X-Y Euler order (Quaternion.Euler(0, 0, a) gives a).
        /// </summary>
        public static float GetRoll(Quaternion q)
        {
            double upOfRight = 2.0 * (q.x * q.y + q.w * q.z);
            double upOfUp = 1.0 - 2.0 * (q.x * q.x + q.z * q.z);
            return (float)(Math.Atan2(upOfRight, upOfUp) * 180.0 / Math.PI);
        }
    }
}
