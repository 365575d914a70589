// Plain stand-in for the physics plug-in (agx): a timer on the engine clock (UnityEngine.Time.time).
namespace agx
{
    public class Timer
    {
        private double _startTime;

        public Timer(bool startImmediately)
        {
            reset();
        }

        public void reset()
        {
            _startTime = UnityEngine.Time.time;
        }

        /// <summary>Milliseconds since creation or the last reset.</summary>
        public double getTime()
        {
            return (UnityEngine.Time.time - _startTime) * 1000.0;
        }
    }
}
