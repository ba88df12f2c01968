/*
 * A pickup that adds one coin to the player each time it is collected.
 */
using UnityEngine;

public class Coin : Pickable
{

    void Awake()
	{
		m_rebirthTime    = Globals.m_coin_rebirth_time;
		m_rotationSpeed  = Globals.m_coin_rotation_speed;
	}

    public override void action()
    {
		Main.Instance.m_player.m_coins ++;
  	}

}
