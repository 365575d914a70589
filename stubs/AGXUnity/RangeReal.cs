// Plain stand-in for the physics plug-in (AGXUnity): a min-max pair.
namespace AGXUnity
{
    public struct RangeReal
    {
        public RangeReal(float min, float max)
        {
            Min = min;
            Max = max;
        }

        public float Min { get; set; }

        public float Max { get; set; }
    }
}
