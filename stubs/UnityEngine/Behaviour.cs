// Stand-in for the engine's Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] internal bool m_enabled = true;

        // A change on an active object sends OnEnable / OnDisable to a script.
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                MonoBehaviour script = this as MonoBehaviour;
                if (script != null)
                    Engine.Sync(script);
            }
        }
    }
}
