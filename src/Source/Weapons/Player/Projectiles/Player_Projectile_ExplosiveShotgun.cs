using UnityEngine;

public class Player_Projectile_ExplosiveShotgun : Player_Projectile_Pistol {
	#region Variables
	#region Declarations
	#region Public
	public Level_Explosion explosion;
	#endregion
	#endregion
	#endregion

	#region Initialization
	protected override void Awake() {
		base.Awake();

		explosion.transform.parent = null;
		explosion.gameObject.SetActive(false);
	}
	#endregion

	protected override void OnImpact() {
		base.OnImpact();

		// Restart the pellet's explosion at the impact point
		explosion.gameObject.SetActive(false);
		explosion.transform.position = m_hit.point;
		explosion.gameObject.SetActive(true);
	}
}
