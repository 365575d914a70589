using System;

namespace VehicleDynamics
{
    public static class Utils
    {
        /// <summary>
        /// The value as a fixed-point int: value × factor, rounded. 0.25 with 10000 gives 2500.
        /// </summary>
        public static int Float2ODBII(float value, int factor)
        {
            return (int)Math.Round(value * factor);
        }
    }
}
