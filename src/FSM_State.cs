/*
 * Base class for states driven by FSM. Each state keeps its name, which FSM uses as its dictionary
 * key, and the component that owns it. Subclasses override the enter, update, exit and veto hooks,
 * which by default do nothing and allow every transition.
 */
using UnityEngine;


 
public class FSM_StateParams
{
}

public abstract class FSM_State<FSM_Class> 
    where FSM_Class: MonoBehaviour
{
	public FSM_State(FSM_Class fsm, string name)
	{
		m_fsm = fsm;
		m_name = name;
	}
	
	public string GetName()
	{
		return m_name;
	}
	
	///////////////////////////////////////////////////////////
	/// meant to be overriden
	///////////////////////////////////////////////////////////
	#region 
	public virtual void OnEnter(FSM_StateParams parameters)
	{
	}
	
	public virtual void OnUpdate()
	{
	}
	
	public virtual void OnExit(FSM_StateParams parameters)
	{
	}

	/// <summary>
	/// Returning false here makes FSM.AskForTransition refuse the change and keep the current
	/// state.
	/// </summary>
	public virtual bool AskForTransition(string stateName)
	{
		return true;
	}
	#endregion
	
	protected string m_name;
	protected FSM_Class m_fsm;
}
