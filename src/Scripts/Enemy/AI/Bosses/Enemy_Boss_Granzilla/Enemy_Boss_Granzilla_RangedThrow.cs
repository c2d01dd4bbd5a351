using UnityEngine;

public class Enemy_Boss_Granzilla_RangedThrow : Enemy_Boss_Granzilla_RangedBase
{
	//PUBLIC MEMBERS ----------------------
	public Enemy_Boss_Granzilla_Animator animationScript;
	public Enemy_Boss_Granzilla_Stone stone;
	public Transform stoneHolder;		//hand bone that carries the stone
	public float flightTime = 1.5f;

	//MEMBER FIELDS -----------------------
	private bool m_stoneHeld;
	private bool m_stoneThrown;

	//MONODEVELOP METHODS -----------------
	void Update()
	{
		//landed and its pieces cleared: put it away for the next pick up
		if(m_stoneThrown && !stone.IsFlying && !stone.stoneRagdollParent.gameObject.activeSelf)
		{
			PutAwayStone();
		}
	}

	void LateUpdate()
	{
		//the animator picked the stone up (OnPickupComplete) or dropped it outside a throw
		if(animationScript.HasStone && !m_stoneHeld)
		{
			HoldStone();
		}
		else if(!animationScript.HasStone && m_stoneHeld && !m_attacking)
		{
			// This runs only outside an attack. During one, Attack sees the release on its next
			// call and throws instead of hiding the stone.
			PutAwayStone();
		}
	}

	//METHODS -----------------------------
	public override void Attack()
	{
		if(!m_attacking)
		{
			m_attacking = true;
			m_attackComplete = false;

			// With no stone in hand, the attack completes at once and nothing is thrown.
			if(!animationScript.HasStone)
			{
				m_attackComplete = true;
				return;
			}

			HoldStone();
			animationScript.PlayThrowAnimation();
		}
		else if(m_stoneHeld && !animationScript.HasStone)
		{
			//the throw clip let go of the stone (OnThrowComplete)
			ThrowStone();
			m_attackComplete = true;
		}
	}

	public override void Stop()
	{
		if(m_stoneHeld)
		{
			PutAwayStone();
		}

		m_attacking = false;
		m_attackComplete = false;
	}

	//abort the throw so the boss can move on
	public void ResetAttack()
	{
		Stop();
		// Unlike Stop, this leaves AttackComplete true, so the caller treats the throw as
		// finished.
		m_attackComplete = true;
	}

	private void HoldStone()
	{
		stone.gameObject.SetActive(true);
		stone.transform.parent = stoneHolder;
		stone.transform.localPosition = Vector3.zero;
		stone.transform.localRotation = Quaternion.identity;
		stone.IsFlying = false;
		stone.Init();

		m_stoneHeld = true;
		m_stoneThrown = false;
	}

	private void ThrowStone()
	{
		Transform player = Player_Health.Instance.transform;
		Vector3 targetPos = player.position + Player_Health.Instance.controller.motorScript.MoveVector;
		Vector3 startPos = stone.transform.position;

		// Unparenting stops the stone from following the hand once it flies.
		stone.transform.parent = null;
		stone.Init(startPos, stone.transform.rotation, true);
		// Solves start + v·T + ½·g·T² = target for T = flightTime, ignoring drag. A 15 unit level
		// throw over 1.5 s with g=(0,-9.81,0) gives v=(0,7.36,10).
		stone.rigidbody.velocity = (targetPos - startPos) / flightTime - 0.5f * flightTime * Physics.gravity;
		stone.IsFlying = true;

		m_stoneHeld = false;
		m_stoneThrown = true;
	}

	private void PutAwayStone()
	{
		stone.transform.parent = null;
		stone.IsFlying = false;
		stone.Init();
		stone.gameObject.SetActive(false);

		m_stoneHeld = false;
		m_stoneThrown = false;
	}
}
