/*
 * Two 2D vector filters that measure the time between their own calls: a first-order low-pass
 * filter and a finite-difference differentiator. Both share a clock that reads either game time or
 * real time.
 */
using UnityEngine;

namespace Filtres
{
    public class TimeDependant
    {
        protected float time;
        public bool f_for_ui = false;

        protected float CurrentTime
        {
            get
            {
                // Time.time follows the time scale and stops when it is zero, while
                // realtimeSinceStartup keeps running, which input on menus needs.
                return f_for_ui ? Time.realtimeSinceStartup : Time.time;
            }
        }
    }

    public class PasseBas : TimeDependant
    {
        Vector2 s;
        public float tau = 0.05f;

        public Vector2 output
        {
            get { return s; }
        }

        public void reset(Vector2 s0)
        {
            time = CurrentTime;
            s = s0;
        }

        public void set(Vector2 e)
        {
            float t = CurrentTime;
            float dt = t - time;
            time = t;
            if (dt <= 0) return;
            // This is one first-order step. With tau 0.05 and dt 0.01, s moves 20% of the way
            // toward e; the Min caps the factor at 1, so after a long gap s jumps to e rather than
            // overshooting.
            s = s + (e - s) * Mathf.Min(1, dt / tau);
        }
    }

    public class Derivee : TimeDependant
    {
        Vector2 s;
        Vector2 mem;

        public Vector2 input
        {
            get { return mem; }
        }

        public Vector2 output
        {
            get { return s; }
        }

        public void reset(Vector2 e0)
        {
            s = Vector2.zero;
            mem = e0;
            time = CurrentTime;
        }

        public void set(Vector2 e)
        {
            float t = CurrentTime;
            float dt = t - time;
            // On a zero or negative step the sample is dropped and the clock is not advanced, so
            // the previous velocity and sample stay.
            if (dt <= 0) return;
            // This is the velocity over the last interval: going from (10,0) to (14,0) in 0.02 s
            // gives (200,0).
            s = (e - mem) / dt;
            mem = e;
            time = t;
        }
    }
}
