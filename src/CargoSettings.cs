using System;

namespace VehicleDynamics
{
    /// <summary>
    /// How a bucket carries its cargo, kept by the anchor of that bucket.
    /// </summary>
    [Serializable]
    public class CargoSettings
    {
    }
}
