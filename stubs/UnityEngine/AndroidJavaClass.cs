// Stand-in for the Unity engine's AndroidJavaClass (headless): routes a Java class by its last name segment to AndroidJava.<Name>.
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null)
        {
            string name = "AndroidJava." + className.Substring(className.LastIndexOf('.') + 1);
            foreach (Assembly a in AssemblyLoadContext.GetLoadContext(typeof(AndroidJavaClass).Assembly).Assemblies)
            {
                m_type = m_type ?? a.GetType(name);
            }
            if (m_type == null)
            {
                Debug.LogError("AndroidJava: no class " + name);
            }
        }
    }
}
