// Plain stand-in for the physics plug-in (agx): unit helpers and constants.
using System;

namespace agx
{
    public static class agxSWIG
    {
        public const double GRAVITY_ACCELERATION = 9.80665;

        public static double degreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double radiansToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }
}
