// Stand-in for the Unity engine's GameObject (headless): components, activity, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_active = true;
        internal bool? viewActive;
        internal long stamp;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.m_gameObject = this;
            components.Add(transform);
            stamp = EngineHost.NextStamp();
            EngineHost.objects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        public bool activeInHierarchy
        {
            get { return m_active && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value)
            {
                stamp = EngineHost.NextStamp();
            }
            if (m_active != value)
            {
                m_active = value;
                EngineHost.Refresh(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.Find(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            components.Add(c);
            if (c is Behaviour b)
            {
                EngineHost.Refresh(b);
            }
            return c;
        }

        /// <summary>
        /// Unlike Unity, which sends no message to an inactive object, this stub calls the method
        /// on every MonoBehaviour here whether the object is active or not.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour m)
                {
                    EngineHost.Call(m, methodName, value, true);
                }
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in EngineHost.objects)
            {
                if (go.name == parts[0] && go.activeInHierarchy)
                {
                    Transform t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }
    }
}
