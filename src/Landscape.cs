/*
 * Snaps the landscape pattern to a grid of m_size cells taken from this object's offset position;
 * the int cast truncates toward zero.
 */
using UnityEngine;

public class Landscape : MonoBehaviour {
	
	public GameObject m_landscapePattern;
	
	public Vector2 m_size = new Vector2(40, 58);
	public Vector2 m_offsetFromCamera = new Vector2(-100, -70);
	public float m_x = -60;
	
	public void UpdateLanscape()
	{
		if(m_landscapePattern==null) return;
		
		int x = (int)((transform.position.z + m_offsetFromCamera.x)/m_size.x);
		int y = (int)((transform.position.y + m_offsetFromCamera.y)/m_size.y);
		
		m_landscapePattern.transform.position = new Vector3(m_x, y*m_size.y, x*m_size.x);
	}
}
