/*
 * Counts from m_TimerStart toward m_TimerEnd, downward when the end is smaller (the defaults run
 * 60 to 0) and upward otherwise, advancing each Update unless paused or stopped. Each running
 * update notifies m_ClientsUpdate with the current time and, once the end is reached,
 * m_ClientsAlarms.
 */
using UnityEngine;
using System.Collections.Generic;

public class Timer : MonoBehaviour {
	public float m_TimerEnd = 0; // 0 pour chrono
	public float m_TimerStart = 60;
	public bool m_AutoStop = false; // stop the timer when end reached
	
	protected bool m_IsStopped = false;
	/// <summary>
	/// Pauses nest: each Pause needs a matching Resume before time advances again.
	/// </summary>
	protected int m_pause_count = 0;

	protected float m_current_time;
	
	public List<Component> m_ClientsAlarms = new List<Component>();
	public List<Component> m_ClientsUpdate = new List<Component>();

	public bool IsCountDown { get { return m_TimerEnd < m_TimerStart; } }
	public bool IsPaused { get { return m_pause_count > 0;} }
	public bool IsStopped { get { return m_IsStopped; } }
	
	/// <summary>
	/// With start 60, end 0 and current 45, remaining is 45 and elapsed 15.
	/// </summary>
	public float RemainingTime { get { return IsCountDown ? m_current_time - m_TimerEnd : m_TimerEnd - m_current_time; } }
	public float EllapsedTime { get { return IsCountDown ? m_TimerStart - m_current_time : m_current_time - m_TimerStart; } }
	public float TotalTime { get { return Mathf.Abs(m_TimerStart - m_TimerEnd); } }

	public float CurrentTime { get { return m_current_time; } set { m_current_time = value; } }

	public void Pause(){ 
		++m_pause_count;
	}
	public void Resume(){
		if(IsPaused)
			--m_pause_count;
		if(IsStopped)
			m_IsStopped = false;
	}

	public void ResumeAt(float ellapsed){
		m_current_time = IsCountDown ? m_TimerStart - ellapsed : m_TimerStart + ellapsed;		
		Resume();
	}

	/// <summary>
	/// As a Unity message this also runs once before the first Update, resetting the clock; calling
	/// it again restarts.
	/// </summary>
	public void Start(){
		m_current_time = m_TimerStart;
		m_pause_count = 0;
		m_IsStopped = false;
	}

	public void Stop(){
		m_IsStopped = true;
	}

	/// <summary>
	/// Countdown: raising start and current keeps elapsed time and adds to remaining, e.g. current
	/// 10 of 60 becomes 15 of 65. Count-up: only the end moves.
	/// </summary>
	public void AddTime(float more){
		if (IsCountDown){
			m_TimerStart += more;
			m_current_time += more;
		}else{
			m_TimerEnd += more;
		}
	}

	void Update(){
		if(IsPaused || IsStopped) return ;
		
		float dt = TimeGame.m_dt * TimeGame.m_iterations;

		if( IsCountDown ){
			m_current_time -= dt;
		}else{
			m_current_time += dt;
		}

		if (m_AutoStop){
			if (RemainingTime <= 0){
				m_IsStopped = true;
				m_current_time = m_TimerEnd;
			}
		}

		foreach(Component target in m_ClientsUpdate){
			target.SendMessage("OnTimerUpdate", m_current_time);
		}

		// With m_AutoStop the timer stops on the same update, so alarms go out once; without it
		// time keeps running and alarms are sent on every later update.
		if (RemainingTime <= 0){
			foreach(Component target in m_ClientsAlarms){
				target.SendMessage("OnTimerAlarm");
			}
		}
	}
}
