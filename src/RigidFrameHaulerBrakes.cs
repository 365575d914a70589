using VehiclePhysics;

namespace VehicleDynamics
{
    /// <summary>
    /// A rigid-frame hauler's brakes. The pedal sets the service brake and retarder through
    /// SetRetarderAndServiceBrake; the operator's controls set the other four.
    /// </summary>
    public abstract class RigidFrameHaulerBrakes : IRigidFrameHaulerBrakes, IVehiclePhysicsReliant
    {
        protected VehicleBase VPvehicle;

        public float ServiceBrake { get; protected set; }
        public float RetarderPedal { get; protected set; }
        public float EmergencyBrake { get; set; }
        public bool ParkingBrake { get; set; }
        public bool LoadDumpBrake { get; set; }
        public bool BlockedBrakes { get; set; }

        public abstract void SetRetarderAndServiceBrake(float value);

        /// <summary>
        /// The auto-brake holds the truck while the load-dump brake is applied.
        /// </summary>
        public bool AutoBrakeEnable()
        {
            return LoadDumpBrake;
        }

        public void SetVehiclePhysics(VehicleBase vehiclebase)
        {
            VPvehicle = vehiclebase;
        }
    }
}
