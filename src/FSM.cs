/*
 * Generic finite state machine component that registers states by name and keeps one of them
 * current. A transition calls OnExit on the old state and then OnEnter on the new one, passing
 * both the same parameters. AskForTransition lets the current state veto a change before
 * DoStateTransition runs. UpdateFSM drives the current state's OnUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class FSM<FSM_Class> : MonoBehaviour 
where FSM_Class: MonoBehaviour
{
	protected FSM()
	{
	}
	
	public void AddState(FSM_State<FSM_Class> state)
	{
		// Dictionary.Add throws ArgumentException when a state with the same name is already
		// registered, so each name can be added only once.
		m_states.Add(state.GetName(), state);
	}
	
	public FSM_State<FSM_Class> GetState(string stateName)
	{
		try
		{
			// Any lookup failure, including an unknown or null name, is caught and returned as
			// null.
			return m_states[stateName];
		}
		catch
		{
			// state not found.
			return null;
		}
	}
	
	public FSM_State<FSM_Class> GetCurrentState()
	{
		return m_currentState;
	}
	
	public void DoStateTransition(string stateName, FSM_StateParams parameters)
	{
		// End state
		if(m_currentState != null)
		{
			// An unknown target name still exits the old state, then leaves the machine with no
			// current state because GetState returns null.
			m_currentState.OnExit(parameters);
		}
		
		// New state.
		m_currentState = GetState(stateName);
		
		// Start state.
		if(m_currentState != null)
		{
			m_currentState.OnEnter(parameters);
		}
	}
	
	public void DoStateTransition(string stateName)
	{
		DoStateTransition(stateName, null);
	}

	public bool AskForTransition(string stateName, FSM_StateParams parameters)
	{
		// With no current state every request is granted; otherwise the current state decides, and
		// a refusal changes nothing.
		if ( m_currentState == null || m_currentState.AskForTransition(stateName) )
		{
			DoStateTransition(stateName, parameters);
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public bool AskForTransition(string stateName)
	{
		return AskForTransition(stateName, null);
	}
	
	public void UpdateFSM()
	{
		// OnUpdate runs TimeGame.m_iterations times per call; a count of zero or less skips it.
		for ( int i = 0; i < TimeGame.m_iterations; ++i )
		{
			if(m_currentState != null)
			{
				m_currentState.OnUpdate();
			}
		}
	}

	private Dictionary<string, FSM_State<FSM_Class> > m_states = new Dictionary<string, FSM_State<FSM_Class> >();
	private FSM_State<FSM_Class> m_currentState;
}
