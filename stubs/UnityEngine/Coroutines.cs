// Stand-in for the engine's YieldInstruction, WaitForSeconds and Coroutine: what a coroutine may yield.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Resumes the coroutine once that much game time has passed.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    // A started coroutine; yielding it waits until it has finished.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_done;
        internal object m_wait;         // what it yielded last
        internal int m_waitFrame;       // frame of that yield
        internal double m_waitUntil;    // end of a WaitForSeconds

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }
    }
}
