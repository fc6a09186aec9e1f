// Stand-in for the Unity engine's script attributes RequireComponent and ExecuteInEditMode.
using System;

namespace UnityEngine
{
    /// <summary>Names a component that must be on the same object. Held only: this engine does not add it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    /// <summary>Marks a script that also runs in the editor; there is no editor here.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
