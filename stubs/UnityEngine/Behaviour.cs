// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled and receives messages.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool m_Enabled = true;
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }
}
