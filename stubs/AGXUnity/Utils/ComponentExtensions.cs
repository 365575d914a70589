// Plain stand-in for the physics plug-in (AGXUnity.Utils): component helpers.
using UnityEngine;

namespace AGXUnity.Utils
{
    public static class ComponentExtensions
    {
        /// <summary>Returns the component as T; the stand-in has nothing to initialize.</summary>
        public static T GetInitialized<T>(this Component component) where T : Component
        {
            return component as T;
        }
    }
}
