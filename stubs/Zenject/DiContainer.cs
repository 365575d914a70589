// Plain stand-in for the DI framework (Zenject): bound instances by type, passed to [Inject] methods.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenject
{
    public class DiContainer
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void BindInstance<T>(T instance)
        {
            _instances[typeof(T)] = instance;
        }

        /// <summary>
        /// Calls each [Inject] method of the target's type and its base types (any visibility,
        /// base types first) with the instances bound to its parameter types.
        /// </summary>
        public void Inject(object target)
        {
            List<Type> types = new List<Type>();
            for (Type type = target.GetType(); type != null; type = type.BaseType)
                types.Insert(0, type);

            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type type in types)
            {
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    if (method.GetCustomAttribute<InjectAttribute>() == null)
                        continue;

                    ParameterInfo[] parameters = method.GetParameters();
                    object[] args = new object[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                        args[i] = _instances[parameters[i].ParameterType];
                    method.Invoke(target, args);
                }
            }
        }
    }
}
