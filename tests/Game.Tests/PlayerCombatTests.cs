/*
 * Checks the player's auto-aim and firing against two guards in one room. After he walks in, the
 * targeting picks the nearer guard, and the camera and crosshair lock onto him. Holding the fire
 * button then spends pistol ammo and lowers only that guard's health, with the HUD's enemy bar
 * following it.
 */
using UnityEngine;
using Xunit;

public class PlayerCombatTests : GameTest
{
	[Fact]
	public void HoldingFireAutoAimsAtTheNearestGuardAndHurtsHim()
	{
		// room is assigned inside the scene-building lambda so the test can reach its enemy list
		// after LoadLevel returns.
		Level_Room room = null;
		LevelScene level = LoadLevel(() =>
		{
			GameObject guard = Scenes.GuardPrefab();
			room = Scenes.Room("Room", new Vector3(0f, 1f, 10f), new Vector3(12f, 2f, 6f),
				Scenes.EnemySpawner(new Vector3(1.5f, 0f, 20f), new Vector3(1.5f, 0f, 18f), guard),
				Scenes.EnemySpawner(new Vector3(-1.5f, 0f, 15f), new Vector3(-1.5f, 0f, 13f), guard));
			return new[] { room };
		});
		Engine.Run(0.3f);
		// The 6 m push along z carries the player toward the room centred at z 10, and the 1.5 s
		// run after it lets both spawners send out their guards.
		level.player.controller.controller.Move(new Vector3(0f, 0f, 6f));
		Engine.Run(1.5f);
		// The first spawner's guard walks to z 18 and the second's to z 13, so index 1 is the one
		// nearer the player.
		Enemy_Controller_Base far = room.EnemyList[0], near = room.EnemyList[1];
		Assert.True(far.healthScript.GetIsTargetable() && near.healthScript.GetIsTargetable());

		//the targeting picks the nearest guard in its cone
		Assert.Same(near.transform, level.player.targeting.TargetTransform);
		Assert.True(level.player.camera.hasAutoAimTarget);
		Assert.Equal(near.transform.position, level.player.camera.autoAimTargetPos);
		//the crosshair sits on him (placed before the camera's LateUpdate turn of that frame)
		Assert.True(Vector3.Distance(level.player.camera.cam.WorldToScreenPoint(near.transform.position), level.hud.crosshair.rectTransform.position) < 1f);
		Assert.True(level.hud.enemyHealthBar.enabled);

		//holding the fire button fires the pistol at him
		Player_Weapon_Base pistol = level.player.weapons.currentWeapon;
		int ammo = pistol.CurAmmo;
		level.hud.fireButton.OnPointerDown();
		Engine.Run(1f);

		Assert.Empty(Engine.exceptions);
		Assert.True(pistol.CurAmmo < ammo);
		Assert.True(near.healthScript.CurHealth < near.healthScript.maxHealth);
		Assert.Equal(far.healthScript.maxHealth, far.healthScript.CurHealth);
		// The fill is the hurt guard's health fraction, taken in float so that 70 of 100 gives 0.7
		// rather than an integer 0.
		Assert.Equal((float)near.healthScript.CurHealth / near.healthScript.maxHealth, level.hud.enemyHealthBar.fillAmount);
	}
}
