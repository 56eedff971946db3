// Stand-in for the Unity engine's AndroidJavaObject (headless): calls go by reflection to a C# stand-in object.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;
        internal Type m_type;
        internal object m_target;

        internal AndroidJavaObject(object target)
        {
            m_target = target;
            m_type = target?.GetType();
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args, false);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Result<T>(Invoke(methodName, args, false));
        }

        public T Get<T>(string fieldName)
        {
            return Result<T>(Read(fieldName, false));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args, true);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Result<T>(Invoke(methodName, args, true));
        }

        public T GetStatic<T>(string fieldName)
        {
            return Result<T>(Read(fieldName, true));
        }

        /// <summary>
        /// Unity releases the underlying Java reference here; this stub holds none, so disposing
        /// does nothing.
        /// </summary>
        public void Dispose()
        {
        }

        object Invoke(string name, object[] args, bool isStatic)
        {
            if (m_type != null)
            {
                foreach (MethodInfo m in m_type.GetMethods(Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance)))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    // Matched by case-insensitive name and argument count only, taking the first
                    // such method, not by a Java signature as in Unity.
                    if (string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && ps.Length == args.Length)
                    {
                        var values = new object[args.Length];
                        for (int i = 0; i < args.Length; i++)
                        {
                            object a = args[i] is AndroidJavaObject j ? j.m_target : args[i];
                            values[i] = a == null || ps[i].ParameterType.IsInstanceOfType(a) ? a : System.Convert.ChangeType(a, ps[i].ParameterType);
                        }
                        return m.Invoke(isStatic ? null : m_target, values);
                    }
                }
            }
            // Where Unity throws an AndroidJavaException for a missing method, this stub only logs
            // and returns null, which Result turns into default(T).
            Debug.LogError("AndroidJava: no method " + name + " on " + (m_type?.Name ?? "null"));
            return null;
        }

        object Read(string name, bool isStatic)
        {
            BindingFlags flags = Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object target = isStatic ? null : m_target;
            FieldInfo f = m_type?.GetField(name, flags);
            if (f != null)
            {
                return f.GetValue(target);
            }
            PropertyInfo p = m_type?.GetProperty(name, flags);
            if (p != null)
            {
                return p.GetValue(target);
            }
            Debug.LogError("AndroidJava: no field " + name + " on " + (m_type?.Name ?? "null"));
            return null;
        }

        static T Result<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(value);
            }
            return value is T t ? t : (T)System.Convert.ChangeType(value, typeof(T));
        }
    }
}
