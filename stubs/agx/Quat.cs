// Plain stand-in for the physics plug-in (agx): a rotation quaternion.
using System;

namespace agx
{
    public class Quat
    {
        private readonly double _x;
        private readonly double _y;
        private readonly double _z;
        private readonly double _w;

        internal Quat(double x, double y, double z, double w)
        {
            _x = x;
            _y = y;
            _z = z;
            _w = w;
        }

        /// <summary>
        /// Euler angles in radians about the fixed axes x, then y, then z, that is the rotation
        /// Rz(z) * Ry(y) * Rx(x); a rotation about a single axis gives its angle on that axis and
        /// 0 on the others.
        /// </summary>
        public Vec3 getAsEulerAngles()
        {
            double r00 = 1.0 - 2.0 * (_y * _y + _z * _z);
            double r10 = 2.0 * (_x * _y + _w * _z);
            double r20 = 2.0 * (_x * _z - _w * _y);
            double r21 = 2.0 * (_y * _z + _w * _x);
            double r22 = 1.0 - 2.0 * (_x * _x + _y * _y);

            return new Vec3(
                Math.Atan2(r21, r22),
                Math.Asin(Math.Clamp(-r20, -1.0, 1.0)),
                Math.Atan2(r10, r00));
        }
    }
}
