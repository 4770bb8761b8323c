// Part of the stand-in for Unity's UnityEngine: the attributes scripts put on their members. None restricts its target.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// Ignores the menu name, which Unity's attribute keeps in its componentMenu property.
        /// </summary>
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// Ignores the name, which Unity's attribute keeps in its menuItem property.
        /// </summary>
        public ContextMenu(string name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
