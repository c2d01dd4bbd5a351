using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
	[Fact]
	public void TurretShellsHurtThePlayerARepairmanRestoresAGeneratorAndAllGeneratorsDownEndTheFight()
	{
		// Set by the scene-load lambda; the scene's objects exist only once LoadLevel has run it.
		Enemy_Boss_Turret_Controller turret = null;
		LevelScene level = LoadLevel(() =>
		{
			Level_Room room = Scenes.Room("TurretRoom", new Vector3(0f, 1f, 40f), new Vector3(10f, 2f, 4f));
			turret = Scenes.TurretBoss(room, new Vector3(0f, 6f, 10f), new[] { new Vector3(-6f, 0f, 10f), new Vector3(6f, 0f, 10f) }, new Vector3(0f, 0f, 20f));
			return new[] { room };
		});
		Engine.Run(0.5f);
		turret.Spawn();	//as the turret cutscene's end does
		Engine.Run(8.5f);
		Assert.InRange(level.player.health.CurHealth, 1, 95);	//a shell burst at his feet and burns on

		//a generator goes down: a repairman comes out, walks to it and mends it
		Enemy_Boss_Turret_RepairmanController repairman = turret.repairmen[0];
		// Set before the generator goes down so the repair fits the timing below: out and at the
		// generator within 4 s, mended by 9 s.
		repairman.repairTime = 4f;
		turret.generators[0].SetDamage(1000);
		Engine.Run(4f);
		Assert.True(repairman.gameObject.activeSelf && repairman.repairTarget == turret.generators[0]);
		Assert.False(turret.generators[0].GeneratorEnabled);
		Engine.Run(5f);
		Assert.True(turret.generators[0].GeneratorEnabled);

		//both down: the turret powers off and the repairmen leave
		turret.generators[0].SetDamage(1000);
		turret.generators[1].SetDamage(1000);
		Engine.Run(1f);
		Assert.False(turret.turretPoweredParticles.isPlaying);
		Assert.False(turret.repairmen[0].gameObject.activeSelf || turret.repairmen[1].gameObject.activeSelf);

		//the player dies after the fight: respawned, the generators stay down
		level.player.health.SetDamage(100);
		Engine.Run(6f);
		Assert.True(level.player.root.activeSelf);
		// Neither the death trigger nor the generator's audio comes back with the respawn: the
		// down state outlives it.
		Assert.False(turret.generators[0].deathTrigger.enabled || turret.generators[0].generatorAudio.isPlaying);
		Assert.Empty(Engine.exceptions);
	}

	// A boss fight's level, built in the scene load: one room, player spawner 0 at z 2, and objectiveCount objectives that
	// build puts in level.objectives with the boss (it gets the level and the room; the manager reads them on Awake).
	LevelScene BossLevel(int objectiveCount, Vector3 roomCenter, Vector3 roomSize, System.Action<LevelScene, Level_Room> build)
	{
		LevelScene level = null;
		Engine.LoadScene(() =>
		{
			Level_Room room = Scenes.Room("BossRoom", roomCenter, roomSize);
			level = Scenes.Level(new Level_Objective[objectiveCount], new[] { room }, new Vector3(0f, 0f, 2f));
			build(level, room);
		});
		return level;
	}

	[Fact]
	public void FlyingBigBossFiresBurstsAroundThePlayerMovesBetweenClipsAndRunsAwayAtLowHealth()
	{
		Level_Factory_DefeatBossObjective objective = null;
		LevelScene level = BossLevel(2, new Vector3(0f, 1f, 4f), new Vector3(16f, 2f, 16f), (scene, room) =>
		{
			scene.objectives[0] = objective = Scenes.FlyingBigBoss(scene, room, new Vector3(0f, 4f, 14f), new Vector3(0f, 0f, 24f));
			scene.objectives[1] = Scenes.ObjectiveTrigger("Follow him", new Vector3(0f, 1f, 60f), new Vector3(4f, 2f, 2f));
		});
		Enemy_Boss_FlyingBigBoss_Controller boss = objective.bossController;
		Engine.Run(9f);	//his arrival cutscene
		Assert.Equal(Level_Manager.GameState.Play, Level_Manager.Instance.gameState);
		Assert.True(boss.healthBar.enabled && boss.healthScript.GetIsTargetable());
		bool moved = false;
		// Checked every frame: the move clip and the untargetable spell may last only part of the
		// 10 s, so one check at the end could miss them.
		for(float t = 0f; t < 10f; t += Engine.frameTime)
		{
			Engine.Step();
			moved |= boss.droneAnimator.IsPlaying("move0") && !boss.healthScript.GetIsTargetable();
		}
		Assert.True(moved);
		Assert.InRange(level.player.health.CurHealth, 1, 95);

		//the player dies: respawned, he has the boss's activation delay before the next burst
		level.player.health.SetDamage(100);
		// Stepping until the root is active again starts the activateDelay count at the respawn,
		// not at the death.
		while(!level.player.root.activeSelf)
		{
			Engine.Step();
		}
		// Stopping half a second short of activateDelay keeps the check before his first burst
		// after the respawn, so full health (100) shows no shot landed.
		Engine.Run(boss.activateDelay - 0.5f);
		Assert.Equal(100, level.player.health.CurHealth);

		//shot down to his run-away health he lands and runs off; the objective is done
		boss.healthScript.SetDamage(295, true);
		Assert.True(objective.Complete && level.objectives[1].Active);
		Assert.False(boss.droneAnimator.gameObject.activeSelf);
		Engine.Run(3f);
		Assert.True(objective.runController.Landed);
		Engine.Run(4f);
		Assert.False(objective.runController.gameObject.activeSelf);
		//spawned there again, he lands again
		objective.runController.Spawn(boss.transform.position, boss.transform.rotation);
		Engine.Run(3f);
		Assert.True(objective.runController.Landed);
		Assert.Empty(Engine.exceptions);
	}

	Level_Skytek_DefeatGranzillaObjective LoadGranzilla(out LevelScene level)
	{
		Level_Skytek_DefeatGranzillaObjective objective = null;
		level = BossLevel(2, new Vector3(0f, 1f, 12f), new Vector3(30f, 2f, 30f), (scene, room) =>
		{
			scene.objectives[0] = Scenes.ObjectiveTrigger("Wait", new Vector3(0f, 1f, 80f), new Vector3(4f, 2f, 2f));
			//a little aslant: his walks end off the grid lines, as in a level
			scene.objectives[1] = objective = Scenes.Granzilla(scene, room, new Vector3(0f, 0f, 24f), new Vector3(-0.08f, 0f, -1f));
		});
		return objective;
	}

	[Fact]
	public void GranzillaThrowsStonesAPhaseABodyPartGrabsHisArmAndHisDeathCompletesTheObjective()
	{
		LevelScene level;
		Level_Skytek_DefeatGranzillaObjective objective = LoadGranzilla(out level);
		Enemy_Boss_Granzilla_Controller boss = objective.granzillaTransform.GetComponent<Enemy_Boss_Granzilla_Controller>();
		Enemy_Boss_Granzilla_Controller.AttackState[] parts = boss.attackStates;

		//phase 0: he patrols to the stone pile, picks a stone up and throws it at the player (clip events)
		bool held = false;
		// The stone may be held for only part of the 5.5 s, so every frame is checked.
		for(float t = 0f; t < 5.5f; t += Engine.frameTime)
		{
			Engine.Step();
			held |= boss.animationScript.HasStone;
		}
		Assert.True(held);
		Assert.InRange(level.player.health.CurHealth, 1, 95);
		Assert.True(parts[0].targetable.GetIsTargetable() && !parts[1].targetable.GetIsTargetable());

		//the player holds the fire button at him: his bullets hurt the part that is open to them
		level.hud.fireButton.OnPointerDown();
		Engine.Run(1f);
		level.hud.fireButton.OnPointerUp();
		Assert.InRange(parts[0].targetable.CurHealth, 1, parts[0].targetable.maxHealth - 1);

		//shot down mid-throw with the next part too, he takes his guard post and fires his laser
		while(!boss.animationScript.HasStone)
		{
			Engine.Step();
		}
		// Waiting 0.2 s after the stone appears puts the hits mid-throw rather than at the pickup.
		Engine.Run(0.2f);
		// Both parts go down in the same frame, so the next phase is entered straight from a
		// throw.
		parts[0].targetable.SetDamage(500, true);
		parts[1].targetable.SetDamage(500, true);
		Assert.True(parts[2].targetable.GetIsTargetable() && !parts[1].targetable.GetIsTargetable());
		Assert.True(parts[0].hand.activeSelf);	//the first part's arm blown off
		Engine.Run(6f);
		Level_PlayerDeathTrigger laser = boss.GetComponent<Enemy_Boss_Granzilla_RangedLaser>().laser.deathTrigger;
		Assert.True(laser.enabled);
		//the burst ends, and from his guard post he fires again
		Engine.Run(4f);
		Assert.False(laser.enabled);
		Engine.Run(3f);
		Assert.True(laser.enabled);

		//the one-handed phase: he picks his left arm back up first
		parts[2].targetable.SetDamage(500, true);
		Engine.Run(4.5f);
		// The same parent means the left arm is back in its holder after 4.5 s.
		Assert.Same(boss.leftArmHolder.parent, boss.leftArm.parent);

		//the last part: he falls (ragdoll), and his end cutscene completes the objective
		parts[3].targetable.SetDamage(500, true);
		Engine.Run(4f);
		Assert.True(boss.bossRagdoll.activeSelf && !boss.bossObject.activeSelf);
		Assert.True(objective.Complete);
		Assert.Empty(Engine.exceptions);

		//the player dies after that (a stone still burning): he respawns
		level.player.health.SetDamage(100);
		Engine.Run(6f);
		Assert.True(level.player.root.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GranzillaPartShotDownMidThrowEndsTheThrowWithoutStartingTheNextPhasesJump()
	{
		LevelScene level;
		Enemy_Boss_Granzilla_Controller boss = LoadGranzilla(out level).granzillaTransform.GetComponent<Enemy_Boss_Granzilla_Controller>();
		// Two and a half seconds in he already holds the stone; the part is shot down before the
		// throw ends.
		Engine.Run(2.5f);
		Assert.True(boss.animationScript.HasStone);	//about to throw
		boss.attackStates[0].targetable.SetDamage(500, true);
		// Had the next phase's jump started at the part's death, InJump would be true within this
		// 0.3 s.
		Engine.Run(0.3f);
		Assert.False(boss.GetComponent<Enemy_Boss_Granzilla_RangedJump>().InJump);
	}

	[Fact]
	public void GrannyShootsTheAllyGuardFirstThenThePlayerWhileTheAllyGuardFightsHer()
	{
		Enemy_Tutorial_GrannyController granny = null;
		Player_Tutorial_GuardController ally = null;
		Player_Tutorial_Health health = null;
		LevelScene level = BossLevel(1, new Vector3(0f, 1f, 10f), new Vector3(20f, 2f, 20f), (scene, room) =>
		{
			scene.objectives[0] = Scenes.ObjectiveTrigger("Defeat Granny", new Vector3(0f, 1f, 80f), new Vector3(4f, 2f, 2f));
			health = Scenes.TutorialHealth(scene.player, null);	//her blows and bullets go to the tutorial's player health
			ally = Scenes.TutorialGuard(scene.player, Scenes.BossTaunts(scene.hud.manager.transform), new Vector3(2f, 0f, 3f));
			granny = Scenes.Granny(room, new Vector3(0f, 0f, 14f), Vector3.back, ally);
		});

		//the player walks into her room and on; his guard follows and takes her on
		bool allyFired = false;
		Vector3 grannyStart = granny.transform.position;
		NavMeshAgent allyAgent = ally.GetComponent<NavMeshAgent>();
		float sidestep = 0f;	//how far the ally moves off when he shifts his stand between shots
		for(float t = 0f; t < 10f; t += Engine.frameTime)
		{
			// The player walks 2 * frameTime a frame, 2 m/s, for the first 4 s (about 8 m), then
			// stands.
			level.player.controller.controller.Move(new Vector3(0f, 0f, t < 4f ? 2f * Engine.frameTime : 0f));
			// Taken before the step so a new destination set during that frame shows; only one set
			// in State_Guard counts as a sidestep.
			Vector3 allyTarget = allyAgent.destination;
			Engine.Step();
			allyFired |= System.Array.Exists(((Enemy_Weapon_Pistol)ally.weapon).projectiles, p => p.gameObject.activeSelf);
			if(EnemyTests.State(ally) == "State_Guard" && allyAgent.destination != allyTarget)
			{
				sidestep = Mathf.Max(sidestep, Vector3.Distance(allyAgent.destination, ally.transform.position));
			}
		}
		Assert.True(allyFired);
		// The sidestep must be real (over 0.1 m) but short (under 5.1 m).
		Assert.InRange(sidestep, 0.1f, 5.1f);
		Assert.InRange(ally.healthScript.CurHealth, 1, 90);	//she shoots the ally first
		Assert.Equal(100, health.CurHealth);
		Assert.True(Vector3.Distance(granny.transform.position, grannyStart) > 1f);

		//with the ally down her bullets find the player
		ally.healthScript.SetDamage(1000, true);
		Engine.Run(4f);
		Assert.InRange(health.CurHealth, 1, 95);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ChopperBossGunnersStrafeInTurnItSwoopsOnANearPlayerAndItsDeathOpensTheRoom()
	{
		Enemy_Boss_Chopper_FlyInTrigger trigger = null;
		LevelScene level = BossLevel(1, new Vector3(0f, 1f, 40f), new Vector3(20f, 2f, 4f), (scene, bossRoom) =>
		{
			scene.objectives[0] = Scenes.ObjectiveTrigger("Kill the chopper", new Vector3(0f, 1f, 80f), new Vector3(4f, 2f, 2f));
			trigger = Scenes.ChopperBoss(scene, bossRoom, new Vector3(0f, 1f, 6f), new Vector3(0f, 4f, 18f));
		});
		Level_Room room = level.rooms[0];
		Enemy_Boss_Chopper_Controller boss = trigger.chopperParent.GetComponent<Enemy_Boss_Chopper_Controller>();
		Enemy_Boss_Chopper_Controller.HoverState[] gunners = boss.hoverStates;
		CharacterController player = level.player.controller.controller;
		Engine.Run(0.5f);
		player.Move(new Vector3(0f, 0f, 4f));	//into the fly-in trigger
		Engine.Run(4.5f);
		Assert.True(boss.flyInCutscene.CutsceneFinished && room.doors[0].doorAnimator.GetBool("close"));

		//the first gunner strafes the player; the second waits his turn
		Engine.Run(6f);
		Assert.InRange(level.player.health.CurHealth, 1, 98);
		Assert.True(gunners[0].targetable.GetIsTargetable() && !gunners[1].targetable.GetIsTargetable());

		//the player comes near: the chopper swoops at him (he steps back out of its reach)
		player.Move(new Vector3(2f, 0f, 10f));
		Engine.Run(0.3f);
		// More than 0.2 m off his hover point shows the swoop began within 0.3 s of the player
		// coming near.
		Assert.True(Vector3.Distance(boss.chopperTransform.position, boss.hoverPosition.position) > 0.2f);
		// Back to z 6, out of its reach, so the 6 s that follow leave it time to return to its
		// hover point.
		player.Move(new Vector3(0f, 0f, -10f));
		Engine.Run(6f);	//it flies back to its hover point

		//each gunner shot down in turn (his body thrown off at 10 m/s along his facing); the last one's fall blows the chopper up and opens the room
		gunners[0].targetable.SetDamage(100, true);
		// Read in the same frame as the kill, before any step can slow the body; compared to 3
		// decimal places.
		Assert.Equal(10f, gunners[0].targetable.ragdoll.modelMesh.rigidbody.velocity.magnitude, 3);
		Engine.Run(3f);
		Assert.True(gunners[1].targetable.GetIsTargetable());
		gunners[1].targetable.SetDamage(100, true);
		Engine.Run(6f);
		Assert.False(trigger.chopperParent.activeSelf || room.doors[0].doorAnimator.GetBool("close"));
		Assert.Contains(Level_Manager.explosions, e => e.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GoliswathFiresHomingRocketsThatCanBeShotDownPatrolsAndSmashesTheWall()
	{
		Enemy_Boss_Goliswath_Controller boss = null;
		LevelScene level = BossLevel(1, new Vector3(0f, 1f, 60f), new Vector3(30f, 2f, 4f), (scene, room) =>
		{
			scene.objectives[0] = Scenes.ObjectiveTrigger("Stop him", new Vector3(0f, 1f, 80f), new Vector3(4f, 2f, 2f));
			boss = Scenes.Goliswath(scene, room, new Vector3(0f, 0f, 20f), Vector3.back, new[] { new Vector3(12f, 0f, 20f), new Vector3(0f, 0f, 20f) }, new Vector3(6f, 0f, 20f));
		});
		Enemy_Boss_Goliswath_DestructibleWallTrigger wall = Object.FindObjectOfType<Enemy_Boss_Goliswath_DestructibleWallTrigger>();
		Engine.Run(0.5f);
		boss.Spawn(boss.spawner);	//as the radar cutscene's end does

		//on guard he fires a rocket that homes in on the player; the next one is shot down in flight
		Engine.Run(4f);
		Assert.InRange(level.player.health.CurHealth, 1, 99);
		Enemy_Boss_Goliswath_Projectile first = boss.bossWeapon.projectiles[0];
		// Both the rocket and its trail are checked, so a rocket that has hit must stop its
		// particles too.
		Assert.False(first.gameObject.activeSelf || first.trailParticles.isPlaying);	//the first burst at him, and its trail stopped
		Enemy_Boss_Goliswath_Projectile rocket = null;
		while(rocket == null)
		{
			Engine.Step();
			rocket = System.Array.Find(boss.bossWeapon.projectiles, p => p.gameObject.activeSelf);
		}
		// Checked with no step between: a hit of 20 takes the rocket out and sets off its
		// explosion at once.
		rocket.SetDamage(20);
		Assert.False(rocket.gameObject.activeSelf);
		Assert.True(rocket.explosion.gameObject.activeSelf);

		//then he patrols to his next waypoint, straight through the wall
		Engine.Run(6f);
		Assert.False(wall.wallParent.activeSelf);
		// From his start at (0, 0, 20), the first waypoint (12, 0, 20) lies beyond the point (6,
		// 0, 20) given to the builder, so reaching it within 0.5 m means he went through.
		Assert.True(Vector3.Distance(boss.transform.position, boss.waypoints[0].position) < 0.5f);
		Assert.Empty(Engine.exceptions);
	}

	Level_Skytek_DefeatBossObjective LoadBigBoss(out LevelScene level)
	{
		Level_Skytek_DefeatBossObjective objective = null;
		level = BossLevel(2, new Vector3(0f, 1f, 60f), new Vector3(30f, 2f, 4f), (scene, room) =>
		{
			scene.objectives[0] = Scenes.ObjectiveTrigger("Enter", new Vector3(0f, 1f, 2f), new Vector3(4f, 2f, 2f));
			scene.objectives[1] = objective = Scenes.BigBoss(scene, room, new Vector3(0f, 0f, 16f), Vector3.back);
		});
		return objective;
	}

	[Fact]
	public void BigBossMinigunsRepairsHisDeathRaysJumpsDownFiresRocketsAndHisDefeatCompletesTheObjective()
	{
		LevelScene level;
		Level_Skytek_DefeatBossObjective objective = LoadBigBoss(out level);
		Enemy_Boss_BigBoss_Controller boss = objective.entranceCutscene.bossController;
		Level_Skytek_DeathRay[] lasers = boss.lasers;
		Engine.Run(4.5f);	//his entrance cutscene
		Assert.True(boss.enabled && lasers[0].deathTrigger.enabled);

		//minigun phase: he sweeps the player's ground; shot down, the first death ray sends him to repair it
		Engine.Run(3f);
		int afterMinigun = level.player.health.CurHealth;
		Assert.InRange(afterMinigun, 1, 98);
		lasers[0].SetDamage(300);
		Engine.Run(1f);
		Assert.False(lasers[0].deathTrigger.enabled);
		Assert.True(Vector3.Distance(boss.transform.position, boss.generator.position) < 3f);
		Engine.Run(3f);
		Assert.True(lasers[0].deathTrigger.enabled && lasers[1].GetIsTargetable());	//repaired; the player stands in the second's area

		//the last death ray down: he jumps into the arena and fires rockets
		Engine.Run(1f);
		lasers[1].SetDamage(300);
		Engine.Run(3f);
		Assert.True(boss.rpg.gameObject.activeSelf && !boss.minigun.gameObject.activeSelf && boss.healthScript.GetIsTargetable());
		int beforeRockets = level.player.health.CurHealth;
		Engine.Run(6f);
		Assert.True(level.player.health.CurHealth < beforeRockets);
		//a rocket in flight holds out against a hit below its health
		Enemy_Boss_BigBoss_RPGProjectile rocket = null;
		while(rocket == null)
		{
			Engine.Step();
			rocket = System.Array.Find(boss.rpg.projectiles, p => p.gameObject.activeSelf);
		}
		// Integer division; for an odd maxHealth the hit is just under half.
		rocket.SetDamage(rocket.maxHealth / 2);
		Assert.True(rocket.gameObject.activeSelf);

		// Checked with no step between: his defeat completes the objective within the call.
		boss.healthScript.SetDamage(600, true);
		Assert.True(objective.Complete);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BigBossRepairingWhenThePlayerDiesFiresHisMinigunAgainAfterTheRespawn()
	{
		LevelScene level;
		Enemy_Boss_BigBoss_Controller boss = LoadBigBoss(out level).entranceCutscene.bossController;
		Animation clips = boss.bossAnimator.enemyMeshTransform.GetComponent<Animation>();
		Engine.Run(4.5f);
		// Ten seconds keeps him in the repair clip through the 2 s before the death and the 6 s
		// respawn, so a minigun clip afterwards comes from the respawn and not from a finished
		// repair.
		boss.repairTime = 10f;
		boss.lasers[0].SetDamage(300);
		Engine.Run(2f);
		Assert.True(clips.IsPlaying("repair"));
		level.player.health.SetDamage(100);
		Engine.Run(6f);
		Assert.True(level.player.root.activeSelf);
		Assert.True(clips.IsPlaying("fireMinigun") && !clips.IsPlaying("repair"));
	}
}
