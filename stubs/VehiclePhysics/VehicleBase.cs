// Plain stand-in for the vehicle-physics package (VehiclePhysics): the vehicle base; it holds the data, speed and wheels fed to it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VehiclePhysics
{
    public class VehicleBase : MonoBehaviour
    {
        public enum WheelPos
        {
            Default,
            Left,
            Right
        }

        public enum VehicleSleepCriteria
        {
            Relaxed,
            Normal,
            Strict
        }

        public class WheelState
        {
            public WheelHit hit = new WheelHit();
            public float steerAngle;
        }

        public VehicleData data = new VehicleData();

        /// <summary>Stand-in input.</summary>
        public float speed;

        public WheelState[] wheelState = new WheelState[0];

        private readonly List<int> _wheelAxles = new List<int>();
        private readonly List<WheelPos> _wheelPositions = new List<WheelPos>();

        /// <summary>True once Awake ran.</summary>
        public bool initialized { get; private set; }

        public Transform cachedTransform
        {
            get { return transform; }
        }

        public Rigidbody cachedRigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        protected void Awake()
        {
            initialized = true;
        }

        /// <summary>Stand-in input: appends a wheel on the given axle and side and returns its state.</summary>
        public WheelState AddWheel(int axle, WheelPos position)
        {
            WheelState state = new WheelState();
            Array.Resize(ref wheelState, wheelState.Length + 1);
            wheelState[wheelState.Length - 1] = state;
            _wheelAxles.Add(axle);
            _wheelPositions.Add(position);
            return state;
        }

        public int GetAxleCount()
        {
            int count = 0;
            foreach (int axle in _wheelAxles)
                count = Math.Max(count, axle + 1);
            return count;
        }

        /// <summary>The index in wheelState of the first wheel on that axle and side, or -1.</summary>
        public int GetWheelIndex(int axle, WheelPos position)
        {
            for (int i = 0; i < _wheelAxles.Count; i++)
            {
                if (_wheelAxles[i] == axle && _wheelPositions[i] == position)
                    return i;
            }
            return -1;
        }
    }
}
