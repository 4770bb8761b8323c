// Part of the stand-in for Unity's UnityEngine: the root of all engine objects. A destroyed object compares equal to null.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = "";
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] internal bool m_destroyPending;

        public Object()
        {
            Runtime.Track(this);
            Cloner.FillSerializedFields(this, 0);
        }

        public string name
        {
            get
            {
                var component = this as Component;
                return component != null && (object)component.m_gameObject != null ? component.m_gameObject.name : m_name;
            }
            set
            {
                var component = this as Component;
                if (component != null && (object)component.m_gameObject != null)
                {
                    component.m_gameObject.name = value;
                }
                else
                {
                    m_name = value;
                }
            }
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.m_destroyed;
            bool yNull = (object)y == null || y.m_destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original);
        }

        public static void Destroy(Object obj)
        {
            Runtime.Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Runtime.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null)
            {
                go.transform.root.gameObject.m_dontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Runtime.SceneObjects(false).OfType<T>().ToArray();
        }
    }

    /// <summary>A data asset: created with new by the host's scene builders, never called by the player loop.</summary>
    public class ScriptableObject : Object
    {
    }
}
