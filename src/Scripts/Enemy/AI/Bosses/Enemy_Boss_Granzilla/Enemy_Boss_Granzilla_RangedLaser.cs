using UnityEngine;

//the laser phase (Enemy_Boss_Granzilla_Controller calls the ranged attack of the Laser state): fires the game's death ray for a while
public class Enemy_Boss_Granzilla_RangedLaser : Enemy_Boss_Granzilla_RangedBase
{
	//PUBLIC MEMBERS ----------------------
	public Level_Skytek_DeathRay laser;
	public float laserTime = 4.0f;

	//MEMBER FIELDS -----------------------
	private float m_laserTimer;

	//METHODS -----------------------------
	public override void Attack()
	{
		if(!m_attacking)
		{
			m_attacking = true;
			m_attackComplete = false;
			// The first call only arms the timer and turns the ray on. The countdown starts on the
			// next call.
			m_laserTimer = laserTime;
			laser.EnableRay();
		}
		else if(!m_attackComplete)
		{
			m_laserTimer -= Time.deltaTime;
			if(m_laserTimer <= 0)
			{
				laser.DisableRay();
				m_attackComplete = true;
			}
		}
	}

	public override void Stop()
	{
		// The ray is on only between start and completion, and completion already turned it off.
		if(m_attacking && !m_attackComplete)
		{
			laser.DisableRay();
		}
		m_attacking = false;
		m_attackComplete = false;
	}
}
