// Plain stand-in for the game engine (UnityEngine): a curve, linear between its keys and clamped
// at both ends.
namespace UnityEngine
{
    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys;
        }

        public float Evaluate(float time)
        {
            if (time <= _keys[0].time)
                return _keys[0].value;
            for (int i = 1; i < _keys.Length; i++)
            {
                if (time <= _keys[i].time)
                {
                    float t = (time - _keys[i - 1].time) / (_keys[i].time - _keys[i - 1].time);
                    return _keys[i - 1].value + (_keys[i].value - _keys[i - 1].value) * t;
                }
            }
            return _keys[_keys.Length - 1].value;
        }
    }
}
