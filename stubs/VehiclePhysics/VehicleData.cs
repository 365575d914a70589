// Plain stand-in for the vehicle-physics package (VehiclePhysics): the vehicle's integer data channels.
using System.Collections.Generic;

namespace VehiclePhysics
{
    public class VehicleData
    {
        private readonly Dictionary<(int, int), int> _values = new Dictionary<(int, int), int>();

        /// <summary>The stored value, 0 when never set.</summary>
        public int Get(int channel, int id)
        {
            int value;
            _values.TryGetValue((channel, id), out value);
            return value;
        }

        public void Set(int channel, int id, int value)
        {
            _values[(channel, id)] = value;
        }
    }
}
