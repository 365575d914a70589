using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;
using VehiclePhysics;

namespace VehicleDynamics
{
    /// <summary>
    /// The vehicle's start. It wires the components under it and the interior components added to
    /// it, hands them the vehicle physics, and drives them every fixed step.
    /// </summary>
    public class Vehicle : MonoBehaviour, IContainer, IVehicleService
    {
        private readonly List<object> _interiorComponents = new List<object>();
        private BaseVehicleComponent[] _components = new BaseVehicleComponent[0];
        private bool _isReady;
        private Action _onVehicleReady;

        public event Action OnStartSpawn;
        public event Action OnCompletedSpawn;

        public VehicleBase VehicleBase { get { return GetComponent<VehicleBase>(); } }

        /// <summary>
        /// Registers a plain part that is not a component of the engine (auto speed, brakes,
        /// loader arms...).
        /// </summary>
        public void AddInteriorComponent(object component)
        {
            _interiorComponents.Add(component);
        }

        public T GetInteriorComponent<T>()
        {
            return _interiorComponents.OfType<T>().FirstOrDefault();
        }

        public T GetVehicleComponent<T>()
        {
            return GetComponentsInChildren<BaseVehicleComponent>().OfType<T>().FirstOrDefault();
        }

        public void SubscribeVehicleReady(Action callback)
        {
            if (_isReady)
                callback();
            else
                _onVehicleReady += callback;
        }

        /// <summary>
        /// Every component gets its dependencies before any is initialized. The vehicle physics is
        /// handed on before the vehicle itself, so a part can use both in SetVehicle.
        /// </summary>
        private void Start()
        {
            _components = GetComponentsInChildren<BaseVehicleComponent>();
            foreach (BaseVehicleComponent component in _components)
                component.InjectDependencies(this);
            foreach (BaseVehicleComponent component in _components)
                component.Init();

            BackhoeLoader backhoeLoader = BackhoeLoader.CreateIfBackhoeLoader(this);
            if (backhoeLoader != null)
                AddInteriorComponent(backhoeLoader);

            IEnumerable<object> parts = _interiorComponents.Concat(GetComponentsInChildren<MonoBehaviour>());
            foreach (IVehiclePhysicsReliant part in parts.OfType<IVehiclePhysicsReliant>())
                part.SetVehiclePhysics(VehicleBase);
            foreach (IVehicleReliant part in parts.OfType<IVehicleReliant>())
                part.SetVehicle(this);

            _isReady = true;
            _onVehicleReady?.Invoke();
        }

        private void FixedUpdate()
        {
            foreach (BaseVehicleComponent component in _components)
                component.OnUpdate();
            foreach (IAutoSpeedMode autoSpeedMode in _interiorComponents.OfType<IAutoSpeedMode>())
                autoSpeedMode.Update();
        }

        /// <summary>
        /// Places the vehicle and lets one step pass between the start and finish spawn hooks.
        /// Run it with StartCoroutine.
        /// </summary>
        public IEnumerator Spawn(Vector3 position, Quaternion rotation)
        {
            OnStartSpawn?.Invoke();
            foreach (BaseVehicleComponent component in _components)
                component.OnStartSpawn();
            transform.position = position;
            transform.rotation = rotation;
            yield return null;
            foreach (BaseVehicleComponent component in _components)
                component.OnFinishSpawn();
            OnCompletedSpawn?.Invoke();
        }
    }
}
