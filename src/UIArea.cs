/*
 * Invisible area item with an integer size of m_w by m_h. Changing either field reports dirty
 * coordinates until the next on_gui records the new size.
 */
using UnityEngine;

[AddComponentMenu("Menus/Area")]
public class UIArea : UIBaseItem {
	
	public int	m_w;
	public int	m_h;
		
	private int	mem_w;
	private int	mem_h;
	
	public override bool	DirtyCoord
	{
		get { return base.DirtyCoord || mem_w != m_w || mem_h != m_h ; }
		set { base.DirtyCoord = value; } 
	}

	public override Vector2	LocalSize {
		get { return new Vector2(m_w,m_h); }
	}

	protected override void on_gui()
	{

		// Recording the size before the base pass clears the size part of DirtyCoord.
		mem_w = m_w;
		mem_h = m_h;
		base.on_gui();
	}
	
	protected override void on_draw()
	{
		// nothing to draw on an area
	}
}
