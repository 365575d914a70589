using UnityEngine;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// A part of the vehicle that the Vehicle drives: dependencies first, then Init, then
    /// OnUpdate every fixed step, and the spawn hooks around a respawn.
    /// </summary>
    public abstract class BaseVehicleComponent : MonoBehaviour, IComponent
    {
        public virtual void InjectDependencies(IContainer container)
        {
        }

        public virtual void Init()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnStartSpawn()
        {
        }

        public virtual void OnFinishSpawn()
        {
        }
    }
}
