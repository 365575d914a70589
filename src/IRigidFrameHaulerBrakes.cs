/*
 * Read-only view of a hauler's brakes; RigidFrameHaulerBrakes implements it and sets the values.
 */
namespace VehicleDynamics
{
    public interface IRigidFrameHaulerBrakes
    {
        float ServiceBrake { get; }
        float RetarderPedal { get; }
        float EmergencyBrake { get; }
        bool ParkingBrake { get; }
        bool LoadDumpBrake { get; }
        bool BlockedBrakes { get; }
    }
}
