/*
 * Exercises Player_Health in built scenes: damage and its HUD feedback, and death with the
 * game-over sequence and a respawn at the objective's spawner. It also covers healing from a
 * pickup spread over time, a kill by a death trigger, and a death camera without its wasted text.
 * Hit sets the hit point, direction and attacker position before it calls SetDamage. Most tests
 * run fixed spans of engine time, so their checks line up with the scene's own delays.
 */
using UnityEngine;
using Xunit;

public class PlayerHealthTests : GameTest
{
	// An enemy's hit as Enemy_Projectile_Pistol reports it: where it hit, which way, where it came from, then the damage.
	static void Hit(Player_Health health, Vector3 attackerPos, int damage)
	{
		health.hitPoint = health.transform.position + Vector3.up;
		// hitDirection points from the attacker toward the player, and hitPoint lies one unit
		// above the player's origin.
		health.hitDirection = (health.transform.position - attackerPos).normalized;
		health.attackerPos = attackerPos;
		health.SetDamage(damage);
	}

	[Fact]
	public void PlayerIsHurtDiesAndRespawnsAtTheCurrentSpawnerWithTheRoomReset()
	{
		Level_Room room = null;
		LevelScene level = LoadLevel(() =>
		{
			room = Scenes.Room("Room", new Vector3(0f, 1f, 40f), new Vector3(12f, 2f, 6f),
				Scenes.EnemySpawner(new Vector3(-3f, 0f, 46f), new Vector3(-3f, 0f, 43f), Scenes.GuardPrefab()));
			return new[] { room };
		});
		// The first objective is pointed at the second spawner. Reaching it then makes that
		// spawner the current one, so the respawn position shows which spawner was used.
		level.objectives[0].playerSpawner = level.spawners[1];
		Player_Health health = level.player.health;
		CharacterController body = level.player.controller.controller;
		Engine.Run(0.3f);

		// 65 damage from 100 leaves 35, which the HUD shows as "35" with a bar fill of 0.35. That
		// is low enough for the low-health overlay and, a frame later, its audio.
		Hit(health, new Vector3(5f, 1f, 2f), 65);
		Assert.Equal(35, health.CurHealth);
		Assert.Equal("35", level.hud.healthText.text);
		Assert.Equal(0.35f, level.hud.healthBar.fillAmount, 3);
		Assert.True(level.hud.hitIndicator.indicator.enabled);
		Assert.True(level.hud.lowHealth.enabled);
		Engine.Step();
		Assert.True(health.lowHealthAudio.isPlaying);

		//through the first objective (its spawner becomes the current one) into the room
		body.Move(new Vector3(0f, 0f, 18f));
		Engine.Step();
		body.Move(new Vector3(0f, 0f, 20f));
		Engine.Step();
		Assert.Same(room, level.manager.CurrentRoom);
		Enemy_Controller_Base guard = room.EnemyList[0];
		// The half second lets the guard come out so that his position can serve as the attacker's
		// for the killing hit.
		Engine.Run(0.5f);

		// 100 damage on 35 health ends at 0, not -65, and that death switches the manager to
		// GameOver.
		Hit(health, guard.transform.position, 100);
		Assert.Equal(0, health.CurHealth);
		Assert.Equal(Level_Manager.GameState.GameOver, level.manager.gameState);
		Assert.False(level.player.root.activeSelf);
		Assert.True(level.player.ragdoll.gameObject.activeSelf);
		Assert.True(level.player.deathCamera.gameObject.activeSelf);
		Assert.False(level.player.camera.gameObject.activeSelf);
		Assert.False(GUI_Ingame_Manager.Instance.GuiEnabled);
		// After 2.5 s the death camera is fully grayscale and the wasted text shows; the further 3
		// s carries the sequence through the respawn.
		Engine.Run(2.5f);
		Assert.Equal(1f, level.player.deathCamera.GetComponent<FX_Saturation>().GrayscaleAmount);
		Assert.True(level.hud.wastedText.enabled);

		Engine.Run(3f);
		Assert.Empty(Engine.exceptions);
		Assert.Equal(Level_Manager.GameState.Play, level.manager.gameState);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(level.player.root.activeSelf);
		Assert.Equal(level.spawners[1].transform.position, level.player.root.transform.position);
		Assert.Equal(100, health.CurHealth);
		Assert.Equal("100", level.hud.healthText.text);
		Assert.Equal(1f, level.hud.healthBar.fillAmount);
		Assert.False(level.player.deathCamera.gameObject.activeSelf);
		Assert.False(level.player.ragdoll.gameObject.activeSelf);
		Assert.True(level.player.camera.gameObject.activeSelf);
		Assert.True(GUI_Ingame_Manager.Instance.GuiEnabled);
		// The respawn also resets the room he died in: no current room, its guard inactive and its
		// door open.
		Assert.Null(level.manager.CurrentRoom);
		Assert.False(guard.gameObject.activeSelf);
		Assert.False(room.doors[0].doorAnimator.GetBool("close"));
	}

	[Fact]
	public void HealthPickupRestoresHealthOverTimeAndComesBackAfterTheDeathTriggerKills()
	{
		Level_HealthPickup pickup = null;
		LevelScene level = LoadLevel(() =>
		{
			// The pickup at z 6 gives 30 health over about 2 s (50 + 30 = 80 below), and the death
			// trigger waits further on at z 12.
			pickup = Scenes.HealthPickup(new Vector3(0f, 0.5f, 6f), 30, 2f);
			Scenes.PlayerDeathTrigger(new Vector3(0f, 0.5f, 12f), new Vector3(4f, 1f, 2f));
			return null;
		});
		Player_Health health = level.player.health;
		CharacterController body = level.player.controller.controller;
		Engine.Run(0.3f);
		// 50 damage leaves 50, so the pickup's 30 lifts it to 80 without reaching the 100 cap.
		health.SetDamage(50);
		Engine.Run(0.6f);

		body.Move(new Vector3(0f, 0f, 4f));
		Engine.Step();
		Assert.False(pickup.gameObject.activeSelf);
		Engine.Run(1f);
		// One second into the heal the health lies part way, between 60 and 75, so the amount is
		// spread over time rather than added at once.
		Assert.InRange(health.CurHealth, 60, 75);
		Engine.Run(1.2f);
		Assert.Equal(80, health.CurHealth);
		Assert.Equal("80", level.hud.healthText.text);

		// The next 6 m takes the player into the death trigger, which kills him from 80 straight
		// to 0.
		body.Move(new Vector3(0f, 0f, 6f));
		Engine.Step();
		Assert.Equal(0, health.CurHealth);
		Assert.Equal(Level_Manager.GameState.GameOver, level.manager.gameState);

		Engine.Run(5.5f);
		Assert.Empty(Engine.exceptions);
		Assert.Equal(Level_Manager.GameState.Play, level.manager.gameState);
		Assert.Equal(100, health.CurHealth);
		// The respawn also brings back the pickup he used.
		Assert.True(pickup.gameObject.activeSelf);
	}

	[Fact]
	public void DyingWhileAPickupHealsRespawnsAtFullHealthAndTheNextPickupAddsOnlyItsAmount()
	{
		LevelScene level = LoadLevel(() =>
		{
			Scenes.HealthPickup(new Vector3(0f, 0.5f, 6f), 30, 2f);
			return null;
		});
		Player_Health health = level.player.health;
		CharacterController body = level.player.controller.controller;
		Engine.Run(0.3f);
		health.SetDamage(50);
		Engine.Run(0.6f);
		body.Move(new Vector3(0f, 0f, 4f));
		Engine.Run(0.5f);
		// He dies half a second into the heal. The 7.5 s that follow cover the death sequence and
		// respawn, and he comes back at exactly 100.
		health.SetDamage(100);
		Engine.Run(5.5f);
		Engine.Run(2f);
		Assert.Equal(100, health.CurHealth);

		health.SetDamage(50);
		Engine.Run(0.6f);
		body.Move(new Vector3(0f, 0f, 4f));
		Engine.Run(2.5f);
		Assert.Empty(Engine.exceptions);
		// From 50 the second pickup gives exactly 80, so nothing left over from the interrupted
		// heal adds to it.
		Assert.Equal(80, health.CurHealth);
	}

	[Fact]
	public void AHitTakenWhileAPickupHealsIsKept()
	{
		LevelScene level = LoadLevel(() =>
		{
			Scenes.HealthPickup(new Vector3(0f, 0.5f, 6f), 30, 2f);
			return null;
		});
		Player_Health health = level.player.health;
		Engine.Run(0.3f);
		health.SetDamage(50);
		Engine.Run(0.6f);
		level.player.controller.controller.Move(new Vector3(0f, 0f, 4f));
		Engine.Run(1f);
		// The 20-point hit one second into the heal is kept: 50 + 30 - 20 ends at 60, not 80.
		Hit(health, new Vector3(5f, 1f, 2f), 20);
		Engine.Run(1.5f);
		Assert.Equal(60, health.CurHealth);
		Assert.Equal("60", level.hud.healthText.text);
	}

	[Fact]
	public void ADeathCameraWithNoWastedTextStillBringsThePlayerBack()
	{
		LevelScene level = LoadLevel();
		// With no wastedText, the death camera must still finish its sequence; six seconds covers
		// it and the respawn.
		level.player.deathCamera.wastedText = null;
		Engine.Run(0.3f);
		level.player.health.SetDamage(100);
		Engine.Run(6f);
		Assert.Empty(Engine.exceptions);
		Assert.Equal(Level_Manager.GameState.Play, level.manager.gameState);
		Assert.Equal(100, level.player.health.CurHealth);
	}
}
