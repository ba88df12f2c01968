// Stand-in for the engine's MonoBehaviour: the base of the game's scripts (messages, coroutines, Invoke).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_enableSent;     // OnEnable sent and no OnDisable since

        // Runs the routine up to its first yield now; the scheduler resumes it in later frames.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            EngineScheduler.s_coroutines.Add(co);
            EngineScheduler.Step(co);
            return co;
        }

        // Calls the method of that name after time seconds (game time).
        public void Invoke(string methodName, float time)
        {
            EngineScheduler.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineScheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            EngineScheduler.CancelInvoke(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
