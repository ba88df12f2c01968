/*
 * Slides a UI item between a reduced and a deployed position over m_TransitionTime by linear
 * interpolation, and raises Deployed or Reduced when a move ends. deploy sets the target and start
 * time, and Update moves the item each frame. In the editor, OnGUI snaps the item to the chosen
 * end position when not playing, and turns an inspector change of m_DeployIsAim into a deploy call
 * while playing. A UIBaseItem must be on the same object.
 */
using UnityEngine;

/// <summary>
/// UI panel animation.
/// </summary>
[AddComponentMenu("Menus/Panel Animation")]
[ExecuteInEditMode]
public class UIAnimation : MonoBehaviour {
 
    public UnityEngine.Vector2 m_DeployedPosition = UnityEngine.Vector2.zero;
    public UnityEngine.Vector2 m_ReducedPosition = UnityEngine.Vector2.zero;
    public float m_TransitionTime = 1.0f;

    public bool m_DeployIsAim = false;
    /// <summary>
    /// Last target given to deploy; comparing it with m_DeployIsAim lets OnGUI detect an inspector
    /// edit.
    /// </summary>
    protected bool m_deploy_was_aim = false;

    protected bool m_is_moving = false;
    protected float m_start_time = 0.0f;
    
    void Start()
	{
        reset();
	}

    public void reset()
    {
        m_is_moving = false;
        m_DeployIsAim = false;
        m_deploy_was_aim = false;

        UIBaseItem	item = gameObject.GetComponent<UIBaseItem>();
	    item.m_localCoord = m_ReducedPosition; 
	    item.SetDirtyCoord(true);
    }

	protected float	MyTime {
		// Real time since startup is used when not playing, so timing also runs in edit mode.
		get { return Application.isPlaying ? Time.time : Time.realtimeSinceStartup; } 
	}

	public bool IsMoving
	{
		get { return m_is_moving; }
	}
	
    public delegate void delegate_moved();

    public event delegate_moved Deployed;
    public event delegate_moved Reduced;

    public void deploy(bool f_deploy)
    {
		float _now = MyTime;
        if (m_is_moving)
        {
            if (f_deploy != m_DeployIsAim)
            {
                // Reversing mid-move shifts the start so the remaining fraction becomes the
                // elapsed one. With a 1-second transition reversed at 0.3, progress restarts at
                // 0.7 in the other direction, so the item turns back from where it stands without
                // jumping.
                float time = (_now - m_start_time) / m_TransitionTime;
                m_start_time = _now - ((1.0f - time) * m_TransitionTime);
                m_DeployIsAim = f_deploy;
            }
        }
        else
        {
            // Asking for the current target while idle does nothing, and no event fires.
            if (f_deploy != m_DeployIsAim)
            {
                m_DeployIsAim = f_deploy;
                m_start_time = _now;
                m_is_moving = true;
            }
        }
        m_deploy_was_aim = f_deploy;
    }

    void OnGUI()
    {
        if (Application.isEditor)
        {
            if (Application.isPlaying)
            {
                if (m_DeployIsAim != m_deploy_was_aim)
                {
                    // deploy compares against m_DeployIsAim, so the old value is restored for the
                    // call and the new one set after it.
                    bool temp = m_DeployIsAim;
                    m_DeployIsAim = m_deploy_was_aim;
                    deploy(temp);
                    m_DeployIsAim = temp;
                    m_deploy_was_aim = temp;
                }
            }
            else
            {
                UIBaseItem	item = gameObject.GetComponent<UIBaseItem>();
                item.m_localCoord = m_DeployIsAim ? m_DeployedPosition : m_ReducedPosition ;
                m_deploy_was_aim = m_DeployIsAim ;
                item.SetDirtyCoord(true);
            }
        }
    }

	void	Update()
	{
		float _now = MyTime;

		if (m_is_moving)
		{
			UIBaseItem	item = gameObject.GetComponent<UIBaseItem>();
			float	time = (_now - m_start_time)/m_TransitionTime;

			// Progress is clamped so the last frame lands exactly on the end position. The event
			// fires before that position is written.
			if (time >= 1.0f)
			{
				time = 1.0f;
				m_is_moving = false;
				if (m_DeployIsAim)
				{
					if (Deployed != null) Deployed();
				}
				else
				{
					if (Reduced != null)Reduced();
				}
			}
			
			if (m_DeployIsAim)
		    	item.m_localCoord =  Vector2.Lerp(m_ReducedPosition,m_DeployedPosition,time);
			else
		    	item.m_localCoord =  Vector2.Lerp(m_DeployedPosition,m_ReducedPosition,time);
		    item.SetDirtyCoord(true);
		}    
	}
}
