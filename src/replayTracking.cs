/*
 * Plays a recorded Replay back against the game clock, counted in ticks of hundredths of a second
 * from TimeGame.m_time. update consumes every event earlier than now, sets action flags and pill
 * gain for those events only, and interpolates m_pos between the two events that bracket the
 * current time. Event positions decode either as raw air coordinates or as a distance along a
 * spline found by name in the scene. rewind moves the cursor to the current time and then calls
 * update.
 */
using UnityEngine;

public class ReplayTracking {
    public Replay m_replay = null;

    /// <summary>
    /// Samples of the events bracketing now: A is the older one, B the next one.
    /// </summary>
    Vector3 posA = Vector3.zero;
    Vector3 posB = Vector3.zero;
    Vector3 speedA = Vector3.zero;
    Vector3 speedB = Vector3.zero;
    ushort timeA = 0;
    ushort timeB = 0;

    public Vector3 m_pos = Vector3.zero;
    public Vector3 m_speed = Vector3.zero;

    public bool m_isJumping = false;
    public bool m_isGoingAbove = false;
    public bool m_isGoingBelow = false;
    public bool m_isStopping = false;
    public float m_pillgain = 0f;

    /// <summary>
    /// Index of the next event to consume.
    /// </summary>
    int m_replay_id = 0;

    GameObject debug = null;

    public void rewind() {
        // Ticks are held in a ushort, whose range ends at 65535.
        ushort ticks = (ushort)(TimeGame.m_time * 100f);
        m_replay_id = 0;
        m_isStopping = false;
        // Stops at the last event whose successor is not earlier than now. Events at 0, 50 and 120
        // with ticks 80 leave the index at 1, so update then consumes event 1.
        while (true) {
            if (m_replay_id + 1 >= m_replay.events.Count) {
                break;
            }
            if (m_replay.events[m_replay_id + 1].time >= ticks) {
                break;
            }
            m_replay_id += 1;
        }
        update();
    }

    public void update() {
        if (m_replay == null) {
            return;
        }

        // Flags and pill gain are reset on every call, so they only report events consumed by this
        // call.
        m_isJumping = false;
        m_isGoingAbove = false;
        m_isGoingBelow = false;

        m_pillgain = 0f;

        if (m_isStopping) {
            return;
        }
        // Running past the last event also stops playback, even without end_of_replay.
        if (m_replay_id >= m_replay.events.Count) {
            m_isStopping = true;
            return;
        }

        ushort ticks = (ushort)(TimeGame.m_time * 100f);

        // Several events can be consumed in one frame; their pill values add up.
        while (m_replay_id < m_replay.events.Count && m_replay.events[m_replay_id].time < ticks) {
            ReplayEvent re = m_replay.events[m_replay_id];
            switch(re.action) {
                #region BUTTON_ACTION
                case ReplayAction.jump:
                    m_isJumping = true;
                    break;
                case ReplayAction.get_pill:
                    m_pillgain += Globals.m_pill_value;
                    break;
                case ReplayAction.side_down:
                    m_isGoingBelow = true;
                    break;
                case ReplayAction.side_up:
                    m_isGoingAbove = true;
                    break;
                case ReplayAction.revival:
                    break;
                case ReplayAction.end_of_replay:
                    m_isStopping = true;
                    break;
                #endregion
                #region TIME_ACTION
                case ReplayAction.air_point:
                case ReplayAction.spline_point:
                case ReplayAction.reception_point:
                case ReplayAction.speed_change:
                    break;
                #endregion
                default:
                    Debug.LogError("replay code not implemented :" + re.action.ToString());
                    break;
            }

            // bouge les positions et les temps
            posA = posB;
            timeA = timeB;
            speedA = speedB;
            if (m_replay_id + 1 < m_replay.events.Count) {
                timeB = m_replay.events[m_replay_id + 1].time;
                posB = extract_pos(m_replay_id + 1);
                speedB = extract_speed(m_replay_id + 1);
            }

            m_replay_id += 1;
        }

        // premiere frame le temps n'est pas encore sorti
        if (m_replay_id == 0 && timeA == timeB) {
            posA = extract_pos(0);
            posB = extract_pos(1);
            speedA = extract_speed(0);
            speedB = extract_speed(1);
            timeA = m_replay.events[0].time;
            timeB = m_replay.events[1].time;
            if (!debug) {
                debug = GameObject.Find("DebugReplay");
            }
        }

        // Fraction of the A-to-B interval already elapsed, clamped to 0..1: timeA 100, timeB 150
        // and ticks 125 give 0.5. When both differences are zero, 0/0 is NaN, which is mapped to
        // 0.
        float rep = Mathf.Clamp01((float)(ticks - timeA) / (timeB-timeA));
        if (float.IsNaN(rep)) {
            rep = 0f;
        }
        m_pos = Vector3.Lerp(posA, posB, rep);

        if (debug) {
            debug.transform.position = m_pos + new Vector3(2.0f, 0.0f, 0.0f);
        }
    }

    Vector3 extract_pos(int id) {
        // Clamping lets callers ask for the neighbours of the first or last event.
        id = Mathf.Clamp(id, 0, m_replay.events.Count - 1);
        ReplayEvent re = m_replay.events[id];
        // Values are stored in eighths, so pos 80 means 10 units.
        if (re.spline_id == -1) {
            //air position encoded as pos=lateral offset speed_alt= altitude
            return new Vector3(0f, re.speed_alt / 8f, re.pos / 8f);
        } else {
            // spline attachement
            Spline_SplinePointController spc = GameObject.Find(m_replay.splines[re.spline_id]).GetComponent<Spline_SplinePointController>();
            return spc.GetPointOnSegment(spc.DistanceToCursor(re.pos / 8f));
        }
    }

    Vector3 extract_speed(int id) {
        ReplayEvent re = m_replay.events[id];
        if (re.spline_id == -1) {
            // air: speed is derived
            int id_a = Mathf.Clamp(id-1, 0, m_replay.events.Count-1);
            int id_b = Mathf.Clamp(id+1, 0, m_replay.events.Count-1);
            int dt = m_replay.events[id_b].time - m_replay.events[id_a].time;
            if (dt == 0) {
                return Vector3.zero;
            }
            Vector3 posa = extract_pos(id_a);
            Vector3 posb = extract_pos(id_b);
            return (posb - posa) * 100f / dt;
        } else {
            Spline_SplinePointController spc = GameObject.Find(m_replay.splines[re.spline_id]).GetComponent<Spline_SplinePointController>();
            float d = spc.DistanceToCursor(re.pos / 8f);
            // On a spline, the tangent at the cursor is scaled by speed_alt, stored in eighths.
            return spc.GetTangent(d) * (re.speed_alt / 8f);
        }
    }

}
