namespace VehicleDynamics
{
    public interface IClutch
    {
        /// <summary>
        /// 1 engaged, 0 open.
        /// </summary>
        float NormalizedClutch { get; set; }
    }
}
