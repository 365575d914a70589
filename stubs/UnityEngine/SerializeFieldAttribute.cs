// Plain stand-in for the game engine (UnityEngine): marks a field the editor saves.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeFieldAttribute : Attribute
    {
    }
}
