// Stand-in for the Unity engine's Object (headless): name, Instantiate (deep tree copy) and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Gives only the name; Unity's ToString also names the type.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string m_name;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (source.viewActive.HasValue)
            {
                copy.m_active = source.viewActive.Value;
            }
            copy.stamp = EngineHost.NextStamp();
            copy.transform.parent = parent;
            EngineHost.Refresh(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The clone root keeps the source name, whereas Unity adds (Clone) to it.
            var copy = new GameObject(source.name);
            copy.m_active = source.m_active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                    clone.m_gameObject = copy;
                    copy.components.Add(clone);
                    map[c] = clone;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Transform t = CopyTree(child.gameObject, map).transform;
                t.m_parent = copy.transform;
                copy.transform.children.Add(t);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields are copied too, whereas Unity copies only public or
                    // [SerializeField] ones.
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(target, Remap(f.GetValue(source), map));
                    }
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object copy;
            if (value is Object o)
            {
                return map.TryGetValue(o, out copy) ? copy : o;
            }
            if (value is Array a && a.Rank == 1)
            {
                var r = (Array)a.Clone();
                for (int i = 0; i < r.Length; i++)
                {
                    r.SetValue(Remap(a.GetValue(i), map), i);
                }
                return r;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in list)
                {
                    r.Add(Remap(e, map));
                }
                return r;
            }
            return value;
        }

        /// <summary>
        /// Destroys at once, unlike Unity, where Destroy waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.parent = null;
                Kill(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject.components.Remove(c);
                KillComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                Kill(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                KillComponent(c);
            }
            go.destroyed = true;
            EngineHost.objects.Remove(go);
        }

        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour m)
            {
                EngineHost.StopCoroutines(m);
                m.live = false;
                if (m.awoken)
                {
                    EngineHost.Call(m, "OnDestroy");
                }
            }
            c.destroyed = true;
        }
    }
}
