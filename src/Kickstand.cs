/*
 * Holds whether the kickstand is mounted. It starts unmounted, and Mount sets the flag directly to
 * the value given.
 */
namespace VehicleDynamics
{
    public class Kickstand : IKickstand
    {
        public Kickstand()
        {
            IsMounted = false;
        }

        public bool IsMounted { get; private set; }
        public void Mount(bool isMounted)
        {
            IsMounted = isMounted;
        }
    }
}
