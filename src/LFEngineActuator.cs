/*
 * Applies the dead-man and emergency stop states on every update. If either is set, lifter
 * movement is locked and the clutch is set to 0; otherwise the lock is released and the clutch is
 * set to 1. Only the emergency stop, not the dead-man flag, disables the powertrain.
 * InjectDependencies must run first, because all five collaborators are fetched there and used
 * without null checks.
 */
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;
using VehiclePhysics.Specialized;

namespace VehicleDynamics
{
    [RequireComponent(typeof(IDeadMan))]
    [RequireComponent(typeof(IEmergencyStop))]
    public class LFEngineActuator : BaseVehicleComponent, IEngineActuator
    {
        private IDeadMan _deadMan;
        private IEmergencyStop _emergencyStop;
        private ILifter _lifter;
        private IClutch _clutch;
        private IEngineExtended _powerTrain;

        public override void InjectDependencies(IContainer container )
        {
            base.InjectDependencies(container);
            _deadMan = container.GetVehicleComponent<IDeadMan>();
            _emergencyStop = container.GetVehicleComponent<IEmergencyStop>();
            _lifter = container.GetVehicleComponent<ILifter>();
            _clutch = container.GetVehicleComponent<IClutch>();
            _powerTrain = container.GetVehicleComponent<IEngineExtended>();
            
        }


        public override void OnUpdate()
        {
            base.OnUpdate();
            _lifter.LockAnyMovement(IsDeadOrStopped());
            _clutch.NormalizedClutch = IsDeadOrStopped() ? 0f : 1f;
            _powerTrain.PowerTrainEnabled = !_emergencyStop.Stopped;
        }

        private bool IsDeadOrStopped() => _deadMan.IsDead || _emergencyStop.Stopped;
    }
}
