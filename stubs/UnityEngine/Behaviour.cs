// Stand-in for UnityEngine's Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    /// <summary>Enabling and disabling sends OnEnable/OnDisable and turns Update on and off.</summary>
    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                EngineHost.EnabledChanged(this);
            }
        }
    }
}
