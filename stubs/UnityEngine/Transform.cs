// Stand-in for the Unity engine's Transform (headless): hierarchy and position (no rotation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent != value)
                {
                    m_parent?.children.Remove(this);
                    // Keeps localPosition, so the world position moves with the new parent,
                    // whereas Unity's parent setter keeps the world position.
                    m_parent = value;
                    value?.children.Add(this);
                    EngineHost.Refresh(gameObject);
                }
            }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
            set
            {
                if (m_parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 d = value - m_parent.position;
                Vector3 s = m_parent.lossyScale;
                localPosition = new Vector3(s.x == 0 ? d.x : d.x / s.x, s.y == 0 ? d.y : d.y / s.y, s.z == 0 ? d.z : d.z / s.z);
            }
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public T FindChild<T>(string name)
        {
            foreach (Transform child in children)
            {
                if (child.name == name)
                {
                    return child.GetComponent<T>();
                }
                T found = child.FindChild<T>(name);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void DestroyChildren()
        {
            foreach (Transform child in children.ToArray())
            {
                Destroy(child.gameObject);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }
}
