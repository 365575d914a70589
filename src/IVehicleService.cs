using System;

namespace VehicleDynamics
{
    /// <summary>
    /// Tells the vehicle's parts when it is ready and when a respawn starts and ends.
    /// </summary>
    public interface IVehicleService
    {
        /// <summary>
        /// Calls back once the vehicle is ready, at once when it already is.
        /// </summary>
        void SubscribeVehicleReady(Action callback);

        event Action OnStartSpawn;
        event Action OnCompletedSpawn;
    }
}
