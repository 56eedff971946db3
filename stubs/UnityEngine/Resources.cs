// Stand-in for the Unity engine's Resources (headless): views (.prefab) and text files under Resources/.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            string file = Path.Combine(Root, path);
            if (File.Exists(file + ".prefab"))
            {
                // Builds a new tree on every call, whereas Unity returns one shared asset.
                return ViewReader.Read(file + ".prefab");
            }
            if (File.Exists(file + ".txt"))
            {
                return new TextAsset(File.ReadAllText(file + ".txt")) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }
}
