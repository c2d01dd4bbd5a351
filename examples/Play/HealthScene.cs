// The player's health pickups and the death zones (falls, pits) that kill him.
using UnityEngine;

public static partial class Scenes
{
	// A health pickup the player walks through: a trigger box with its pickup sound and particles.
	public static Level_HealthPickup HealthPickup(Vector3 position, int amount = 20, float addHealthTime = 2f)
	{
		BoxCollider box = Box("HealthPickup", position, new Vector3(1f, 1f, 1f), true);
		box.gameObject.layer = 2;
		Level_HealthPickup pickup = box.gameObject.AddComponent<Level_HealthPickup>();
		pickup.amount = amount;
		pickup.addHealthTime = addHealthTime;
		pickup.pickupAudio = Audio(box.gameObject);
		pickup.pickupParticles = Obj("PickupParticles", box.transform).AddComponent<ParticleSystem>();
		return pickup;
	}

	// A trigger box that kills the player who enters it.
	public static Level_PlayerDeathTrigger PlayerDeathTrigger(Vector3 position, Vector3 size)
	{
		BoxCollider box = Box("PlayerDeathTrigger", position, size, true);
		box.gameObject.layer = 2;
		return box.gameObject.AddComponent<Level_PlayerDeathTrigger>();
	}
}
