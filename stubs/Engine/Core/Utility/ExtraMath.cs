// Stand-in for the engine's ExtraMath: small numeric helpers.
namespace Telmetra.StarDynasties.Engine.Utility
{
    public static class ExtraMath
    {
        /// <summary>
        /// Maps value from [fromMin, fromMax] onto [toMin, toMax] linearly, clamped to the target
        /// range.
        /// </summary>
        public static float LinearMapClamp(float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            if (fromMax == fromMin)
            {
                return value < fromMin ? toMin : toMax;
            }

            float t = (value - fromMin) / (fromMax - fromMin);
            if (t < 0f)
            {
                t = 0f;
            }
            else if (t > 1f)
            {
                t = 1f;
            }

            return toMin + (toMax - toMin) * t;
        }
    }
}
