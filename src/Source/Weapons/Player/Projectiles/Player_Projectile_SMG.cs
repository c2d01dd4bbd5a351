/*
 * Behaves exactly as the pistol projectile and adds nothing of its own.
 */
using UnityEngine;

public class Player_Projectile_SMG : Player_Projectile_Pistol {
}
