using AGXUnity;
using UnityEngine;
using VehiclePhysics;

namespace VehicleDynamics.Tests
{
    /// <summary>
    /// Builds what a scene holds, on a fresh stand-in engine.
    /// </summary>
    internal static class Scene
    {
        /// <summary>
        /// Forgets the last test's objects, then makes a vehicle with its vehicle physics.
        /// </summary>
        public static Vehicle NewVehicle<TVehicleBase>() where TVehicleBase : VehicleBase, new()
        {
            EngineLoop.Reset();
            GameObject gameObject = new GameObject("Vehicle");
            Vehicle vehicle = gameObject.AddComponent<Vehicle>();
            gameObject.AddComponent<TVehicleBase>();
            return vehicle;
        }

        /// <summary>
        /// A child object of parent holding T.
        /// </summary>
        public static T AddChild<T>(Component parent, string name) where T : Component, new()
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child.AddComponent<T>();
        }

        /// <summary>
        /// A joint under parent with its speed, lock and range controllers.
        /// </summary>
        public static Constraint AddJoint(Component parent, float min, float max)
        {
            Constraint joint = AddChild<Constraint>(parent, "Joint");
            joint.gameObject.AddComponent<TargetSpeedController>();
            joint.gameObject.AddComponent<LockController>();
            joint.gameObject.AddComponent<RangeController>().Range = new RangeReal(min, max);
            return joint;
        }
    }
}
