using UnityEngine;
using System;

/// <summary>
/// This class is the base class for manager classes
/// example of code :
/// class MyManager : Singleton <MyManager> { ... }
/// Then you can call :
/// MyManager.Instance
/// </summary>
public class Singleton <T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance
    {
        get { return SingletonPtr<T>.GetInstance(); }
    }
	
	public static T InstanceIfExists
    {
        get { return SingletonPtr<T>.GetInstanceIfExists(); }
    }
	
	/// <summary>
	/// Subclasses overriding Awake must call base.Awake, otherwise the instance is registered only
	/// lazily through a scene search.
	/// </summary>
	protected virtual void Awake()
	{
		SingletonPtr<T>.Awake(this);
	}
}

/// <summary>
/// This struct is the pointer to the unique instance which is stored as a WeakReference
/// </summary>
public struct SingletonPtr<T>
	where T : MonoBehaviour
{
    /// <summary>
    /// Weak reference, so the static pointer does not keep a destroyed manager alive; a destroyed
    /// Unity object compares equal to null and triggers a new search.
    /// </summary>
    static WeakReference m_instance = null;
	
	/// <summary>
	/// It checks if the instance exists
	/// if the instance already exists, it returns the pointer to this one
	/// if the instance does not exists, we look for it
	/// </summary>
	public static T GetInstance()
	{
		T instance = null;
		if(m_instance != null)
		{
			instance = m_instance.Target as T;
		}
		if(instance == null)
		{
			instance = FindInstance(false);
		}
		return instance;
	}
	
	public static T GetInstanceIfExists()
	{
		T instance = null;
		if (m_instance != null) {
			instance = m_instance.Target as T;
		}
		if (instance == null) {
			instance = FindInstance (true);
		}
		return instance;
	}
	
	public static void Awake(MonoBehaviour owner)
	{
		//Check if the singleton already exists in the scene
		if(m_instance != null && m_instance.Target != null)
		{
			//unity stuff
			if (!(m_instance.Target is UnityEngine.Object) || m_instance.Target as UnityEngine.Object != null)
			{
				if(m_instance.Target as MonoBehaviour != owner)
				{					
	                Debug.LogWarning ("Singleton is created but it already exists ("+owner+")");
				}
			}
		}
		// we register the new instance;
		m_instance = new WeakReference(owner);
	}
	
	/// <summary>
	/// we look for the Instance of the manager in all the scene
	/// </summary>
	static T FindInstance(bool isOptional)
	{
		// FindObjectOfType scans the whole scene, so a failed lookup repeats this cost on every
		// call.
		T instance = GameObject.FindObjectOfType(typeof(T)) as T;
		if(instance != null)
		{
			m_instance = new WeakReference(instance);
		}
		else if(isOptional == false)
		{
			Debug.LogError("Singleton "+typeof(T)+" is not instantiated ");
		}
		return instance;
	}
}
