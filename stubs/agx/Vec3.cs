// Plain stand-in for the physics plug-in (agx): a vector of three doubles.
namespace agx
{
    public struct Vec3
    {
        public double x;
        public double y;
        public double z;

        public Vec3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
