// Plain stand-in for the game engine (UnityEngine): the log, written to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine(message);
        }
    }
}
