// Part of the stand-in for Unity's UnityEngine: Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return (object)m_gameObject != null ? m_gameObject.m_transform : null; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        // Unity 4 shortcut properties: the component of that type on the same GameObject, or null.
        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Light light
        {
            get { return GetComponent<Light>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_gameObject.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_onEnabled;
        [NonSerialized] internal bool m_started;

        public bool enabled
        {
            get { return m_enabled; }
            set { Runtime.SetEnabled(this, value); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Runtime.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var routine = Runtime.CallByName(this, methodName, value) as IEnumerator;
            return routine == null ? null : Runtime.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Runtime.StopCoroutines(this, methodName);
        }

        public void Invoke(string methodName, float time)
        {
            Runtime.Invoke(this, methodName, time);
        }
    }
}
