/*
 * Keeps the splash scene for at least m_StillTime seconds after load. Once f_locked is cleared
 * from elsewhere, it loads scene m_LevelToLoad a single time; clearing f_loading_needed prevents
 * repeat loads.
 */
using UnityEngine;

public class SplashLoader : MonoBehaviour {
	
	public float	m_StillTime = 1.0f;
	public int		m_LevelToLoad = 1;
	
	internal bool 	f_locked = true;
	bool	f_loading_needed = true;
	
	void Start()
	{
		Debug.Log("splash start");
	}
	
	void Update ()
	{	
		if (!f_locked && 
		    Time.timeSinceLevelLoad > m_StillTime 
		    && !Application.isLoadingLevel
		    && f_loading_needed)
		{
			Debug.Log("splash loading");
			Application.LoadLevel(m_LevelToLoad);
			f_loading_needed = false;
			Debug.Log("chargement en cours...");
		}
	}		
}
