using UnityEngine;

public class Player_Projectile_ExplosiveShotgun : Player_Projectile_Pistol {
	protected override void OnImpact() {
		base.OnImpact();

		// The pellet explodes where it strikes: the first free explosion of the level's pool
		for (int i = 0; i < Level_Manager.explosions.Length; i++) {
			if (!Level_Manager.explosions[i].gameObject.activeInHierarchy) {
				Level_Manager.explosions[i].transform.position = m_hit.point;
				Level_Manager.explosions[i].gameObject.SetActive(true);
				break;
			}
		}
	}
}
