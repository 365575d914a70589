// Plain stand-in for the physics plug-in (agx): a timer on the engine clock (UnityEngine.Time.time).
namespace agx
{
    public class Timer
    {
        private double _startTime;
        private bool _running;

        public Timer(bool startImmediately)
        {
            reset(startImmediately);
        }

        /// <summary>Back to 0; the timer runs on only when startAfterReset is true.</summary>
        public void reset(bool startAfterReset = false)
        {
            _startTime = UnityEngine.Time.time;
            _running = startAfterReset;
        }

        /// <summary>Milliseconds since the last reset while running; 0 while stopped.</summary>
        public double getTime()
        {
            return _running ? (UnityEngine.Time.time - _startTime) * 1000.0 : 0.0;
        }
    }
}
