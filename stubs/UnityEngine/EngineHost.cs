// Stand-in for the Unity engine's player loop: the host's entry to run frames headless.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        static readonly List<string[]> s_messages = new List<string[]>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static long s_stamp;
        static string s_dataPath;

        public static string DataPath
        {
            get
            {
                s_dataPath = s_dataPath ?? Path.Combine(AppContext.BaseDirectory, "Data");
                Directory.CreateDirectory(s_dataPath);
                return s_dataPath;
            }
            set { s_dataPath = value; }
        }

        public static bool QuitRequested { get; set; }

        public static string OpenedURL { get; set; }

        public static IEnumerable<GameObject> AllObjects
        {
            get { return objects.ToArray(); }
        }

        public static void PressKey(KeyCode key)
        {
            s_pressed.Add(key);
        }

        public static void SendMessageLater(string objectName, string method, string arg)
        {
            s_messages.Add(new[] { objectName, method, arg });
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 30); i > 0; i--)
            {
                Tick(1f / 30);
            }
        }

        public static void Tick(float dt)
        {
            Time.Advance(dt);
            keysDown = s_pressed;
            s_pressed = new HashSet<KeyCode>();
            foreach (string[] m in s_messages.ToArray())
            {
                s_messages.Remove(m);
                GameObject go = GameObject.Find(m[0]);
                if (go == null)
                {
                    Debug.LogWarning("SendMessage: no object " + m[0]);
                }
                else
                {
                    go.SendMessage(m[1], m[2]);
                }
            }
            var scripts = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour m && m.live)
                    {
                        scripts.Add(m);
                    }
                }
            }
            foreach (MonoBehaviour m in scripts)
            {
                if (m.live && !m.started)
                {
                    m.started = true;
                    Call(m, "Start");
                }
            }
            // Unlike Unity, which runs FixedUpdate on its own fixed timestep (none or several
            // times a frame), this stub calls it exactly once per tick, and LateUpdate is never
            // called.
            RunAll(scripts, "FixedUpdate");
            RunAll(scripts, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready())
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunAll(List<MonoBehaviour> scripts, string method)
        {
            foreach (MonoBehaviour m in scripts)
            {
                if (m.live && m.started)
                {
                    Call(m, method);
                }
            }
        }

        internal static long NextStamp()
        {
            return ++s_stamp;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner)
                {
                    c.done = true;
                }
            }
        }

        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Refresh(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Refresh(Behaviour b)
        {
            if (!(b is MonoBehaviour m) || m.destroyed)
            {
                return;
            }
            bool active = m.gameObject.activeInHierarchy;
            if (active && !m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake");
            }
            // Unity would also send OnEnable and OnDisable as a script turns live or not; this
            // stub only sends Awake, once, on first activation.
            m.live = active && m.enabled;
            if (!active)
            {
                StopCoroutines(m);
            }
        }

        internal static object Call(MonoBehaviour target, string name, object arg = null, bool withArg = false)
        {
            Type type = target.GetType();
            MethodInfo method;
            if (!s_methods.TryGetValue((type, name, withArg), out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == name && mi.GetParameters().Length <= (withArg ? 1 : 0) && !mi.IsGenericMethodDefinition)
                        {
                            method = mi;
                            break;
                        }
                    }
                }
                s_methods[(type, name, withArg)] = method;
            }
            if (method == null)
            {
                // A missing method is silently skipped, unlike Unity's SendMessage, whose default
                // option logs an error when nothing receives it.
                return null;
            }
            int count = method.GetParameters().Length;
            try
            {
                return method.Invoke(target, count == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
