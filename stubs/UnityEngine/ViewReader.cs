// Stand-in for the Unity engine's prefab loading: reads a plain-text view (DESIGN.md section 3) into a GameObject tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;

namespace UnityEngine
{
    // Line: Name [Component ...] [key=value ...], two spaces of indent per level, '#' starts a comment line.
    // Keys: active=false, pos=x,y,z, scale=x,y,z, Type.member=value. Values: numbers, true/false, enum names,
    // x,y[,z[,w]] for vectors and colours, comma lists for arrays/lists, "double quoted text" (\" and \\ escapes),
    // @Child/Path for a reference (relative to the line's object; @ alone is the object, @/Path starts at the view root).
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
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                if (depth > stack.Count || (depth == 0 && stack.Count > 0))
                {
                    throw new FormatException(where + ": bad indent");
                }
                List<string> tokens = Split(line.Trim());
                var go = new GameObject(Unquote(tokens[0]));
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
                GameObject root = stack[0];
                for (int i = 1; i < tokens.Count; i++)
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
                        if (go == root)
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
                        go.transform.localPosition = (Vector3)Convert(raw, typeof(Vector3), go, root);
                    }
                    else if (key == "scale")
                    {
                        go.transform.localScale = (Vector3)Convert(raw, typeof(Vector3), go, root);
                    }
                    else
                    {
                        sets.Add(() => Assign(go, root, key, raw, where));
                    }
                }
            }
            foreach (Action set in sets)
            {
                set();
            }
            return stack.Count > 0 ? stack[0] : null;
        }

        static void Assign(GameObject go, GameObject root, string key, string raw, string where)
        {
            int dot = key.LastIndexOf('.');
            string typeName = dot < 0 ? "" : key.Substring(0, dot);
            Component target = go.components.Find(c => IsNamed(c.GetType(), typeName));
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
                        object value = Convert(raw, f != null ? f.FieldType : p.PropertyType, go, root);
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

        static bool IsNamed(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                if (type.Name == name || type.FullName == name)
                {
                    return true;
                }
            }
            return false;
        }

        static object Convert(string raw, Type type, GameObject go, GameObject root)
        {
            if (raw.StartsWith("\""))
            {
                return Unquote(raw);
            }
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && typeof(IList).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                string[] items = raw.Length == 0 ? new string[0] : raw.Split(',');
                IList list = type.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Length; i++)
                {
                    object value = Convert(items[i], element, go, root);
                    if (type.IsArray)
                    {
                        list[i] = value;
                    }
                    else
                    {
                        list.Add(value);
                    }
                }
                return list;
            }
            if (raw.StartsWith("@"))
            {
                string path = raw.Substring(1);
                Transform from = path.StartsWith("/") ? root.transform : go.transform;
                path = path.TrimStart('/');
                Transform t = path.Length == 0 ? from : from.Find(path);
                if (t == null)
                {
                    throw new FormatException("no object at " + raw);
                }
                return type == typeof(GameObject) ? t.gameObject : type == typeof(Transform) ? t : (object)t.GetComponent(type);
            }
            if (type == typeof(string))
            {
                return raw;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, raw, true);
            }
            if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
            {
                float[] v = Array.ConvertAll(raw.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
                if (type == typeof(Color))
                {
                    return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
                }
                Vector3 v3 = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
                return type == typeof(Vector3) ? v3 : (object)(Vector2)v3;
            }
            return System.Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        static List<string> Split(string line)
        {
            var tokens = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == ' ' && !quoted)
                {
                    if (sb.Length > 0)
                    {
                        tokens.Add(sb.ToString());
                    }
                    sb.Clear();
                    continue;
                }
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == '\\' && quoted && i + 1 < line.Length)
                {
                    sb.Append(c);
                    c = line[++i];
                }
                sb.Append(c);
            }
            if (sb.Length > 0)
            {
                tokens.Add(sb.ToString());
            }
            return tokens;
        }

        static string Unquote(string s)
        {
            if (!s.StartsWith("\""))
            {
                return s;
            }
            var sb = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                sb.Append(s[i] == '\\' ? s[++i] : s[i]);
            }
            return sb.ToString();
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
