// Plain stand-in for the DI framework (Zenject): marks a method that DiContainer.Inject calls.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
    }
}
