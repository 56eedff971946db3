// Stand-in for the Unity engine's prefab loading: reads a plain-text view (format below) into a GameObject tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    // Line: Name [Component ...] [key=value ...], two spaces of indent per level. Keys: active=false, pos=x,y,z,
    // scale=x,y,z, Type.member=value. Values: numbers, true/false, x,y,z, text without spaces, @Child/Path for that child's component.
    internal static class ViewReader
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        internal static GameObject Read(string file)
        {
            var stack = new List<GameObject>();
            var sets = new List<Action>();
            string[] lines = File.ReadAllLines(file);
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n];
                string where = file + ":" + (n + 1);
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                if (depth > stack.Count || (depth == 0 && stack.Count > 0))
                {
                    throw new FormatException(where + ": bad indent");
                }
                string[] tokens = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var go = new GameObject(tokens[0]);
                stack.RemoveRange(depth, stack.Count - depth);
                if (depth == 0)
                {
                    go.m_active = false;
                    go.viewActive = true;
                }
                else
                {
                    go.transform.m_parent = stack[depth - 1].transform;
                    stack[depth - 1].transform.children.Add(go.transform);
                }
                stack.Add(go);
                for (int i = 1; i < tokens.Length; i++)
                {
                    string token = tokens[i];
                    int eq = token.IndexOf('=');
                    if (eq < 0)
                    {
                        go.AddComponent(FindType(token) ?? throw new FormatException(where + ": unknown component " + token));
                        continue;
                    }
                    string key = token.Substring(0, eq);
                    string raw = token.Substring(eq + 1);
                    if (key == "active")
                    {
                        if (depth == 0)
                        {
                            go.viewActive = bool.Parse(raw);
                        }
                        else
                        {
                            go.m_active = bool.Parse(raw);
                        }
                    }
                    else if (key == "pos")
                    {
                        go.transform.localPosition = (Vector3)Convert(raw, typeof(Vector3), go);
                    }
                    else if (key == "scale")
                    {
                        go.transform.localScale = (Vector3)Convert(raw, typeof(Vector3), go);
                    }
                    else
                    {
                        sets.Add(() => Assign(go, key, raw, where));
                    }
                }
            }
            foreach (Action set in sets)
            {
                set();
            }
            return stack.Count > 0 ? stack[0] : null;
        }

        static void Assign(GameObject go, string key, string raw, string where)
        {
            int dot = key.LastIndexOf('.');
            string typeName = dot < 0 ? "" : key.Substring(0, dot);
            Component target = go.components.Find(c => c.GetType().Name == typeName);
            if (target == null)
            {
                throw new FormatException(where + ": no component " + typeName);
            }
            string member = key.Substring(dot + 1);
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(member, flags);
                PropertyInfo p = f == null ? t.GetProperty(member, flags) : null;
                if (f != null || (p != null && p.CanWrite))
                {
                    try
                    {
                        object value = Convert(raw, f != null ? f.FieldType : p.PropertyType, go);
                        if (f != null)
                        {
                            f.SetValue(target, value);
                        }
                        else
                        {
                            p.SetValue(target, value);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new FormatException(where + ": " + key + ": " + e.Message);
                    }
                    return;
                }
            }
            throw new FormatException(where + ": no member " + key);
        }

        static object Convert(string raw, Type type, GameObject go)
        {
            if (raw.StartsWith("@"))
            {
                Transform t = go.transform.Find(raw.Substring(1));
                if (t == null)
                {
                    throw new FormatException("no object at " + raw);
                }
                return t.GetComponent(type);
            }
            if (type == typeof(Vector3))
            {
                float[] v = Array.ConvertAll(raw.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
                return new Vector3(v[0], v[1], v[2]);
            }
            return System.Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        static Type FindType(string name)
        {
            Type found;
            if (s_types.TryGetValue(name, out found))
            {
                return found;
            }
            Assembly stubs = typeof(Component).Assembly;
            foreach (Assembly a in AssemblyLoadContext.GetLoadContext(stubs).Assemblies)
            {
                found = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (found != null && typeof(Component).IsAssignableFrom(found))
                {
                    s_types[name] = found;
                    return found;
                }
            }
            return null;
        }
    }
}
