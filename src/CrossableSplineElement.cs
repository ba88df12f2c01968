/*
 * Base for spline elements that react when the player or ghost car overlaps their renderer bounds.
 * Init must run first to cache a renderer and register with the spline. Update then calls the
 * subclass's NotifyCrossedByCar once for each entry into overlap, separately per car.
 */
using UnityEngine;


public abstract class CrossableSplineElement : SplineElement
{	
	protected Renderer m_renderer;
	private bool f_already_collides_with_player;
	private bool f_already_collides_with_ghost;
	
	public void Init()
	{
		if(m_renderer == null)
		{
			// Tries its own renderer first, then any child's; if neither exists, Update does
			// nothing.
			m_renderer = renderer;
			if(m_renderer == null)
			{
				m_renderer = GetComponentInChildren<Renderer>();
			}
		}		
		m_spline.RegisterElement(this);
	}
	
	void Update()
	{
		if(m_renderer)
		{
			Car car = Main.Instance.m_player; // cache
			if(car)
			{
				// Edge-triggered: the flag stays set while the car overlaps and clears when it
				// leaves, so a car sitting inside fires once and fires again on re-entry.
				if (car.collidesWith(m_renderer.bounds))
				{
					if(!f_already_collides_with_player)
					{
						NotifyCrossedByCar(car);
						f_already_collides_with_player = true;
					}
				}
				else
				{
					f_already_collides_with_player = false;
				}
			}
			car = Main.Instance.m_ghost;
			if(car)
			{
				if (car.collidesWith(m_renderer.bounds))
				{
					if(!f_already_collides_with_ghost)
					{
						f_already_collides_with_ghost = true;
						NotifyCrossedByCar(car);
					}
				}
				else
				{
					f_already_collides_with_ghost = false;
				}
			}
		}
	}
	
	public abstract void NotifyCrossedByCar(Car car);
}
