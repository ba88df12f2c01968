// Stand-in for the engine's (legacy) ParticleEmitter: remembers whether it emits, draws nothing.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        [SerializeField] bool m_emit = true;

        public bool emit
        {
            get { return m_emit; }
            set { m_emit = value; }
        }
    }
}
