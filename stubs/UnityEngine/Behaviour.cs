// Stand-in for the Unity engine's Behaviour (headless): a component that can be enabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    EngineHost.Refresh(this);
                }
            }
        }
    }
}
