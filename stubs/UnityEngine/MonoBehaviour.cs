// Plain stand-in for the game engine (UnityEngine): a script component with coroutines.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        /// <summary>
        /// Runs the routine at once up to its first yield; EngineLoop.Step resumes it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.Run(new EngineLoop.Coroutine(this, routine, null));
        }

        public void StartCoroutine(string methodName, object value)
        {
            MethodInfo method = EngineLoop.FindMethod(GetType(), methodName);
            IEnumerator routine = (IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
            EngineLoop.Run(new EngineLoop.Coroutine(this, routine, methodName));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.coroutines.RemoveAll(c => c.owner == this && c.routine == routine);
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.coroutines.RemoveAll(c => c.owner == this && c.methodName == methodName);
        }
    }
}
