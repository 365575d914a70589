// Plain stand-in for the vehicle-physics package's common tools (EdyCommonTools): biased ratios.
namespace EdyCommonTools
{
    public static class BiasedRatio
    {
        /// <summary>
        /// Schlick's bias curve on 0..1: 0 gives 0, 1 gives 1, bias 0.5 gives x; a bias above 0.5
        /// bends the curve up, below 0.5 down.
        /// </summary>
        public static float BiasedLerpRaw(float x, float bias)
        {
            return x / ((1f / bias - 2f) * (1f - x) + 1f);
        }
    }
}
