/*
 * Drives enemies, spawners, projectiles and turrets through whole fights by building small scenes
 * with Scenes and stepping the engine frame by frame. Fight builds a level around one room and
 * walks the player into it. Watch and RunUntil then advance frames, either gathering the states
 * the enemy passes through or stopping once a condition holds. State and Field read private fields
 * by reflection, so a test can follow the state machine and inner timers without public members.
 * Fight sets the shared level and room fields, so it must run before a test reads room.EnemyList.
 * Every test ends by asserting Engine.exceptions is empty, so an exception thrown in any frame
 * fails it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
	/// <summary>
	/// Set by Fight, or by LoadLevel in the rocket test, and read by the test body afterwards;
	/// xUnit builds a new instance for each test, so nothing carries over between tests.
	/// </summary>
	LevelScene level;
	Level_Room room;

	// A level whose room (z 7 to 13) holds the spawners that spawners() makes; the player walks in to z 8.
	void Fight(Func<Enemy_Spawner[]> spawners, Action more = null)
	{
		// The room is stored before more runs, so the callback can read and change it, as the
		// tests that fill room.nonSpawnableEnemies do.
		level = LoadLevel(() =>
		{
			room = Scenes.Room("Room", new Vector3(0f, 1f, 10f), new Vector3(12f, 2f, 6f), spawners());
			if(more != null)
			{
				more();
			}
			return new[] { room };
		});
		// The short run lets the loaded level settle before the player moves; the single Step
		// afterwards lets the move take effect before the test reads anything.
		Engine.Run(0.3f);
		level.player.controller.controller.Move(new Vector3(0f, 0f, 6f));
		Engine.Step();
	}

	/// <summary>
	/// With the default z of 22 the spawner stands at z 22 and its second point at z 18, both
	/// beyond the room's far side at z 13.
	/// </summary>
	static Enemy_Spawner[] Spawner(GameObject prefab, float z = 22f)
	{
		return new[] { Scenes.EnemySpawner(new Vector3(0f, 0f, z), new Vector3(0f, 0f, z - 4f), prefab) };
	}

	/// <summary>
	/// GetField returns null for a name it cannot find, so a misspelled name throws a
	/// NullReferenceException and fails the test.
	/// </summary>
	static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy).GetValue(target);
	}

	// The name of the state method an enemy's state machine runs.
	internal static string State(Enemy_Controller_Base enemy)
	{
		// The field is looked up on Enemy_Controller_Base rather than on enemy.GetType(), because
		// a private field declared on a base class is not returned by GetField on a derived type.
		Delegate handler = (Delegate)typeof(Enemy_Controller_Base).GetField("m_stateHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(enemy);
		return handler == null ? null : handler.Method.Name;
	}

	// Runs seconds of frames, gathering the states the enemy went through.
	static HashSet<string> Watch(Enemy_Controller_Base enemy, float seconds)
	{
		HashSet<string> states = new HashSet<string>();
		// The state is read after each step, so the state before the first step is not recorded; a
		// missing handler adds null to the set.
		for(float t = 0f; t < seconds; t += Engine.frameTime)
		{
			Engine.Step();
			states.Add(State(enemy));
		}
		return states;
	}

	static void RunUntil(Func<bool> done, float seconds)
	{
		// The condition is checked before every step, so RunUntil returns without stepping if it
		// already holds; on timeout it simply returns, and the assertion that follows fails.
		for(float t = 0f; t < seconds && !done(); t += Engine.frameTime)
		{
			Engine.Step();
		}
	}

	[Fact]
	public void GuardSeesThePlayerGuardsAndFiresCheersWhenHitAndPanicsUpClose()
	{
		// Six seconds give the guard time to come out, see the player, fire and cheer; the speech
		// clip still holding "cheer" shows the cheer was the last line he spoke.
		Fight(() => Spawner(Scenes.GuardPrefab()));
		Enemy_Controller_Base guard = room.EnemyList[0];
		HashSet<string> states = Watch(guard, 6f);

		Assert.Contains("State_Guard", states);
		Assert.Contains("State_Cheer", states);
		Assert.True(level.player.health.CurHealth < level.player.health.maxHealth);
		Assert.Equal("cheer", guard.speechAudio.clip.name);

		//the player walks up to him: he panics and runs off
		level.player.controller.controller.Move(guard.transform.position - level.player.root.transform.position + new Vector3(0f, 0f, -3f));
		Assert.Contains("State_Panic", Watch(guard, 1f));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheGuardsFireAnimationKeepsTimeWithHisGun()
	{
		Fight(() => Spawner(Scenes.GuardPrefab(EnemyGun.AR)));
		Enemy_Controller_Base guard = room.EnemyList[0];
		// The clip name joins "fire" with the weapon's animationType, so each gun type has its own
		// fire animation.
		AnimationState fire = ((Enemy_Animator_Human)guard.animationScript).enemyMeshTransform.animation["fire" + guard.weapon.animationType];
		// Layer 10 is taken as the sign that the fire animation is in use; the extra Step gives
		// the speed a frame to be set.
		RunUntil(() => fire.layer == 10, 6f);
		Engine.Step();
		// One play of the clip should last exactly one shot interval: a 0.5 s clip on a 600
		// rounds-a-minute gun needs speed 0.5 × 600 / 60 = 5, finishing in 0.1 s. The comparison
		// uses 3 decimal places.
		Assert.Equal(fire.length * guard.weapon.fireRatePerMinute / 60f, fire.speed, 3);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnIdleGuardWaitsUntilTheWallBetweenThemIsGone()
	{
		GameObject wall = null;
		// No spawners: the guard is placed in the room directly at z 18, and the 6 wide, 2.2 high
		// wall at z 15 stands between him and the player at z 8.
		Fight(() => new Enemy_Spawner[0], () =>
		{
			room.nonSpawnableEnemies = new[] { Scenes.PlaceEnemy(Scenes.GuardPrefab(), new Vector3(0f, 0f, 18f), Quaternion.LookRotation(Vector3.forward)) };
			wall = Scenes.Box("Wall", new Vector3(0f, 0.9f, 15f), new Vector3(6f, 2.2f, 0.5f)).gameObject;
		});
		Enemy_Controller_Base guard = room.EnemyList[0];
		// With the wall up the guard stays idle for the whole 2 s; once the wall is deactivated he
		// must switch to State_Guard within half a second.
		Assert.DoesNotContain("State_Guard", Watch(guard, 2f));
		Assert.Equal("State_Idle", State(guard));
		wall.SetActive(false);
		Assert.Contains("State_Guard", Watch(guard, 0.5f));
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData("Guard")]
	[InlineData("Swat")]
	public void AnEnemySpawnedWithoutASpawnerTakesOnThePlayerWhereHeStands(string kind)
	{
		// Placed facing back toward the player, with no spawner at all.
		Fight(() => new Enemy_Spawner[0], () =>
		{
			room.nonSpawnableEnemies = new[] { Scenes.PlaceEnemy(kind == "Guard" ? Scenes.GuardPrefab() : Scenes.SwatPrefab(), new Vector3(0f, 0f, 18f), Quaternion.LookRotation(Vector3.back)) };
		});
		Enemy_Controller_Base enemy = room.EnemyList[0];
		// Spawn is given null in place of a spawner, which is the case under test; the enemy must
		// still fight and become targetable.
		enemy.Spawn(null);
		Assert.Contains("State_Guard", Watch(enemy, 2f));
		Assert.True(enemy.healthScript.GetIsTargetable());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void MeleeGuardFollowsAndHitsOnceASwingWithCameraShake()
	{
		Fight(() => Spawner(Scenes.MeleeGuardPrefab()));
		Enemy_Controller_Guard_Melee guard = (Enemy_Controller_Guard_Melee)room.EnemyList[0];
		// Runs until the first hit lands, or 10 s at most; the next assertions then check that
		// exactly one hit of guard.damage was taken within attack range.
		RunUntil(() => level.player.health.CurHealth < level.player.health.maxHealth, 10f);
		Assert.True(guard.PlayerDistance <= guard.attackDistance);
		Assert.Equal(level.player.health.maxHealth - guard.damage, level.player.health.CurHealth);
		// The camera's private shake timer must be running after the hit.
		Assert.True((float)Field(TP_Camera.Instance, "m_shakeTimer") > 0f);

		//one hit a swing
		Engine.Run(3f);
		// After 3 more seconds the total is 3 or 4 hits, one per swing: with 100 health and 10
		// damage the player must stand between 60 and 70.
		Assert.InRange(level.player.health.CurHealth, level.player.health.maxHealth - 4 * guard.damage, level.player.health.maxHealth - 3 * guard.damage);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void OfficerStrafesWhileFiringWithHisHeadOnThePlayer()
	{
		Fight(() => Spawner(Scenes.OfficerPrefab()));
		Enemy_Controller_Officer officer = (Enemy_Controller_Officer)room.EnemyList[0];
		// Strafing is measured only from the moment he first enters State_Guard, taking the
		// largest sideways drift from that spot over 4 s.
		RunUntil(() => State(officer) == "State_Guard", 6f);
		Vector3 start = officer.transform.position;
		float strafed = 0f;
		for(float t = 0f; t < 4f; t += Engine.frameTime)
		{
			Engine.Step();
			strafed = Mathf.Max(strafed, Mathf.Abs(officer.transform.position.x - start.x));
		}

		Assert.Equal("State_Guard", State(officer));
		Assert.True(officer.headLook.enabled);
		// The head-look target must be exactly the player's root position, not just somewhere near
		// it.
		Assert.Equal(level.player.root.transform.position, officer.headLook.target);
		Assert.True(strafed > 0.5f);
		Assert.True(level.player.health.CurHealth < level.player.health.maxHealth);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void SwatFiresInBurstsAndReloadsBetween()
	{
		Fight(() => Spawner(Scenes.SwatPrefab()));
		Enemy_Controller_Swat swat = (Enemy_Controller_Swat)room.EnemyList[0];
		// Waits for the first shot, so index 0 of the record below falls inside a burst.
		RunUntil(() => (bool)Field(swat, "m_isFiring"), 8f);
		List<bool> firing = new List<bool>();
		for(float t = 0f; t < 10f; t += Engine.frameTime)
		{
			Engine.Step();
			firing.Add((bool)Field(swat, "m_isFiring"));
		}

		//a 3 s burst, then at least the 1 s reload (and a cheer if he hit)
		int burst = firing.IndexOf(false), next = firing.IndexOf(true, burst);
		Assert.InRange(burst * Engine.frameTime, 2.9f, 3.1f);
		Assert.True(next < 0 || (next - burst) * Engine.frameTime > 0.95f);
		Assert.True(level.player.health.CurHealth < level.player.health.maxHealth);
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData("Guard")]
	[InlineData("Officer")]
	[InlineData("Swat")]
	[InlineData("SwatShield")]
	public void UpCloseAGuardOfficerOrSwatBacksAwayFromThePlayerThenTurnsAsHeWalks(string kind)
	{
		//the player walks up to where he comes out of his spawner
		Fight(() => Spawner(kind == "Guard" ? Scenes.GuardPrefab() : kind == "Officer" ? Scenes.OfficerPrefab() : kind == "Swat" ? Scenes.SwatPrefab() : Scenes.SwatShieldPrefab()));
		Enemy_Controller_Base enemy = room.EnemyList[0];
		NavMeshAgent agent = enemy.GetComponent<NavMeshAgent>();
		// The extra 7 units carry the player from z 8 to z 15, close to where the enemy comes out
		// near z 18.
		level.player.controller.controller.Move(new Vector3(0f, 0f, 7f));
		RunUntil(() => State(enemy) == "State_Panic" || State(enemy) == "State_Flee", 6f);
		string fleeing = State(enemy);
		Vector3 player = level.player.root.transform.position;
		// A positive dot product means the agent's destination lies beyond the enemy on the far
		// side from the player: player at z 15, enemy at z 18, destination at z 22 gives 4 × 3 =
		// 12.
		Assert.True(Vector3.Dot(agent.destination - enemy.transform.position, enemy.transform.position - player) > 0f);

		//there he walks on turning to his path again
		RunUntil(() => State(enemy) != fleeing, 6f);
		Assert.True(agent.updateRotation);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ShieldSwatTurnsOnlyBetweenBursts()
	{
		Fight(() => Spawner(Scenes.SwatShieldPrefab()));
		Enemy_Controller_SwatShield swat = (Enemy_Controller_SwatShield)room.EnemyList[0];
		RunUntil(() => (bool)Field(swat, "m_isFiring"), 8f);

		//the player steps aside: the swat keeps his facing while he fires and turns to him between bursts
		level.player.controller.controller.Move(new Vector3(3f, 0f, 0f));
		// turnedFiring flags a turn during a frame that began and ended with the swat firing in
		// State_Guard; turnedBetween flags a turn during a frame that ended in State_Guard without
		// firing. Facing is read before each step, and a change of more than 0.01 degrees counts
		// as a turn.
		bool turnedFiring = false, turnedBetween = false;
		for(float t = 0f; t < 8f; t += Engine.frameTime)
		{
			Quaternion facing = swat.transform.rotation;
			bool firing = State(swat) == "State_Guard" && (bool)Field(swat, "m_isFiring");
			Engine.Step();
			bool turned = Quaternion.Angle(facing, swat.transform.rotation) > 0.01f;
			turnedFiring |= firing && (bool)Field(swat, "m_isFiring") && turned;
			turnedBetween |= State(swat) == "State_Guard" && !(bool)Field(swat, "m_isFiring") && turned;
		}
		Assert.False(turnedFiring);
		Assert.True(turnedBetween);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DroidLobsGasGrenadesRaisesItsShieldWhenHitAndTheShieldBreaks()
	{
		//released aslant onto the floor, as a level's spawner does: it settles a hair above the floor and still sees the player
		Fight(() => new[] { Scenes.EnemySpawner(new Vector3(3f, 0f, 18f), new Vector3(0f, 0f, 14f), Scenes.DroidPrefab()) });
		Enemy_Controller_Droid droid = (Enemy_Controller_Droid)room.EnemyList[0];
		Enemy_Health_Droid health = (Enemy_Health_Droid)droid.healthScript;
		// Damage to the player, together with a Level_GasExplosion in the scene, shows a gas
		// grenade was thrown and burst.
		RunUntil(() => level.player.health.CurHealth < level.player.health.maxHealth, 12f);
		Assert.True(level.player.health.CurHealth < level.player.health.maxHealth);
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Level_GasExplosion>());

		//hit from the front: the shield goes up for 3 s and stops the next shots from the front
		health.hitDirection = droid.transform.position - level.player.root.transform.position;
		health.SetDamage(10, true);
		// Two tenths of a second let the shield come up before the second hit; 3.2 s later it must
		// have lowered again.
		Engine.Run(0.2f);
		Assert.True(health.shielded);
		int before = health.CurHealth;
		health.SetDamage(10, true);
		Assert.Equal(before, health.CurHealth);
		Engine.Run(3.2f);
		Assert.False(health.shielded);

		//shot apart, the shield falls from its hand
		droid.shield.SetDamage(droid.shield.maxHealth + 1);
		Assert.True(droid.shield.Destroyed);
		Assert.Null(droid.shield.transform.parent);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DronePatrolsItsWaypointsAndDropsBombsOnAttackRuns()
	{
		// Four waypoints at height 6 form a rectangle spanning x -6 to 6 and z 14 to 26.
		Vector3[] path = { new Vector3(-6f, 6f, 14f), new Vector3(-6f, 6f, 26f), new Vector3(6f, 6f, 26f), new Vector3(6f, 6f, 14f) };
		Fight(() => new[] { Scenes.DroneSpawner(new Vector3(0f, 6f, 30f), new Vector3(0f, 6f, 20f), path, Scenes.DronePrefab()) });
		Enemy_Controller_Base drone = room.EnemyList[0];
		level.player.controller.controller.Move(new Vector3(0f, 0f, 28f));	//north of its path: the runs north end with him ahead
		HashSet<string> states = new HashSet<string>();
		float closest = float.MaxValue;
		bool bombed = false, bombedLeaving = false;
		for(float t = 0f; t < 15f; t += Engine.frameTime)
		{
			// The state and the weapon's current projectile ID are read before each step, so a
			// change of ID on the frame the drone leaves State_Attack means a bomb went off as the
			// run ended.
			string before = State(drone);
			object bomb = Field(drone.weapon, "m_currentProjectileID");
			Engine.Step();
			states.Add(State(drone));
			bombedLeaving |= before == "State_Attack" && State(drone) != before && !bomb.Equals(Field(drone.weapon, "m_currentProjectileID"));
			// Passing within 2.5 units of the second waypoint shows the drone really follows its
			// patrol path.
			closest = Mathf.Min(closest, Vector3.Distance(drone.transform.position, path[1]));
			bombed |= UnityEngine.Object.FindObjectOfType<Level_GasExplosion>() != null;
		}

		Assert.Contains("State_Patrol", states);
		Assert.Contains("State_Attack", states);
		Assert.True(closest < 2.5f);
		Assert.True(bombed);
		Assert.False(bombedLeaving);	//the run ends with the bomb bay closed
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RepairmanWalksToTheDamagedLineRepairsItAndWalksHome()
	{
		Level_Factory_ProductionLine line = null;
		Enemy_Spawner spawner = null;
		Fight(() => new Enemy_Spawner[0], () =>
		{
			line = Scenes.ProductionLine(new Vector3(6f, 0f, 20f));
			spawner = Scenes.EnemySpawner(new Vector3(-6f, 0f, 24f), new Vector3(-6f, 0f, 21f), Scenes.RepairmanPrefab());
		});
		// CreateEnemies fills the spawner's queue; dequeuing takes the repairman out without
		// releasing him the usual way.
		spawner.CreateEnemies();
		Enemy_Repairman_Controller repairman = (Enemy_Repairman_Controller)spawner.SpawnQueue.Dequeue();
		// The line is initialised before it is damaged, so it starts from full health.
		line.Init();
		line.SetDamage(50);

		//sent to the line as Level_Factory_ProductionLineObjective sends him
		repairman.repairTarget = line;
		repairman.repairPos = line.repairPositions[0].position;
		repairman.Spawn(repairman.spawner);
		repairman.gameObject.SetActive(true);
		RunUntil(() => State(repairman) == "State_Repair", 10f);
		Assert.True(Vector3.Distance(repairman.transform.position, repairman.repairPos) <= 1.1f);
		// Runs until the line is back at full health, then expects the repairman to walk home,
		// despawn and deactivate near his spawner.
		RunUntil(() => line.CurHealth >= line.maxHealth, 15f);
		Assert.Equal(line.maxHealth, line.CurHealth);
		RunUntil(() => !repairman.gameObject.activeSelf, 10f);
		Assert.False(repairman.Spawned);
		Assert.True(Vector3.Distance(repairman.transform.position, spawner.transform.position) < 1.5f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EnemyBulletsRocketsAndGasHitThePlayer()
	{
		// One guard for each gun type, spaced across x from -4 to 4 so all four can shoot at the
		// player.
		GameObject[] guns = { Scenes.GuardPrefab(EnemyGun.Pistol), Scenes.GuardPrefab(EnemyGun.AR), Scenes.GuardPrefab(EnemyGun.SMG), Scenes.GuardPrefab(EnemyGun.RPG) };
		Fight(() => new[] {
			Scenes.EnemySpawner(new Vector3(-4f, 0f, 22f), new Vector3(-4f, 0f, 18f), guns[0]),
			Scenes.EnemySpawner(new Vector3(-1.5f, 0f, 22f), new Vector3(-1.5f, 0f, 18f), guns[1]),
			Scenes.EnemySpawner(new Vector3(1.5f, 0f, 22f), new Vector3(1.5f, 0f, 18f), guns[2]),
			Scenes.EnemySpawner(new Vector3(4f, 0f, 22f), new Vector3(4f, 0f, 18f), guns[3]) });
		int[] hits = new int[4];
		for(int i = 0; i < 4; i++)
		{
			// The loop variable is copied so each handler counts into its own slot; a C# for loop
			// shares one variable across iterations, and capturing i directly would point every
			// handler at hits[4].
			int gun = i;
			room.EnemyList[i].weapon.onPlayerHitEvent += () => hits[gun]++;
		}
		Engine.Run(6f);
		Assert.All(hits, h => Assert.True(h > 0));
		// An active Level_Explosion shows the RPG rocket exploded.
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Level_Explosion>());

		//a gas bomb dropped at the player's feet bursts when it lands and its cloud ticks his health down
		foreach(Enemy_Controller_Base guard in room.EnemyList.ToArray())
		{
			guard.healthScript.SetDamage(guard.healthScript.maxHealth, true);
		}
		Engine.Run(2f);
		int health = level.player.health.CurHealth;
		Enemy_Projectile_Base bomb = ((GameObject)UnityEngine.Object.Instantiate(Scenes.GasGrenadePrefab())).GetComponent<Enemy_Projectile_Base>();
		// The grenade starts 1 unit aside and 3 units above the player and is fired straight down,
		// so it lands by his feet.
		bomb.FireProjectile(level.player.root.transform.position + new Vector3(1f, 3f, 0f), Vector3.down, Quaternion.identity);
		Engine.Run(3f);
		// At least two ticks of 5 health each must be lost in 3 s.
		Assert.True(level.player.health.CurHealth <= health - 2 * 5);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ARocketThatMissesExplodesAtTheEndOfItsRange()
	{
		level = LoadLevel();
		Engine.Run(3.1f);
		Enemy_Projectile_RPG rocket = ((GameObject)UnityEngine.Object.Instantiate(Scenes.EnemyRocketPrefab())).GetComponent<Enemy_Projectile_RPG>();
		// Fired from x 0 along +x, so the explosion's x equals the distance the rocket flew: with
		// a range of 20 it must burst between x 20 and 21.
		rocket.FireProjectile(new Vector3(0f, 1f, 5f), Vector3.right, Quaternion.LookRotation(Vector3.right));
		Engine.Run(3f);
		Assert.False(rocket.gameObject.activeSelf);
		Assert.InRange(rocket.explosion.transform.position.x, rocket.distance, rocket.distance + 1f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EnemiesTakeDamageOnlyWhenTargetableStaggerAndLeaveRagdollWreckOrIcedoll()
	{
		// Two waypoints at height 6 along z 10; the guard spawner holds two guards, and the second
		// one is found later as next.
		Vector3[] path = { new Vector3(-8f, 6f, 10f), new Vector3(8f, 6f, 10f) };
		Fight(() => new[] { Scenes.EnemySpawner(new Vector3(-3f, 0f, 22f), new Vector3(-3f, 0f, 18f), Scenes.GuardPrefab(), Scenes.GuardPrefab()),
			Scenes.DroneSpawner(new Vector3(3f, 6f, 30f), new Vector3(3f, 6f, 20f), path, Scenes.DronePrefab()) });
		Enemy_Controller_Base guard = room.EnemyList[0], drone = room.EnemyList[1];

		//walking out of his spawner, he takes no damage
		guard.healthScript.SetDamage(30, true);
		// Still walking out of his spawner, the guard takes no damage.
		Assert.Equal(guard.healthScript.maxHealth, guard.healthScript.CurHealth);

		//a blow over the impact threshold staggers him
		RunUntil(() => State(guard) == "State_Guard", 6f);
		// Damage equal to maxImpactThreshold must be enough to stagger him into State_Hit within
		// 0.2 s.
		guard.healthScript.SetDamage(guard.healthScript.maxImpactThreshold, true);
		Assert.Contains("State_Hit", Watch(guard, 0.2f));

		//killed, he leaves his ragdoll
		guard.healthScript.SetDamage(guard.healthScript.maxHealth, true);
		Assert.False(guard.gameObject.activeSelf);
		Assert.True(guard.healthScript.ragdoll.gameObject.activeSelf);

		//the drone's wreck falls and explodes
		RunUntil(() => drone.healthScript.GetIsTargetable(), 20f);
		drone.healthScript.SetDamage(drone.healthScript.maxHealth, true);
		Enemy_Ragdoll wreck = drone.healthScript.ragdoll;
		Assert.True(wreck.gameObject.activeSelf);
		Engine.Run(2.5f);
		Assert.False(wreck.gameObject.activeSelf);
		Assert.Contains(Level_Manager.explosions, e => e.gameObject.activeSelf);

		//frozen solid, the next guard turns to ice and shatters
		Enemy_Controller_Base next = room.EnemyList.Find(e => e != drone && e.gameObject.activeSelf);
		RunUntil(() => next.healthScript.GetIsTargetable(), 6f);
		next.healthScript.frozenStatusEffect.AddEffectAmount(next.healthScript.frozenStatusEffect.maxEffectAmount);
		Assert.True(next.healthScript.frozenStatusEffect.iceDoll.iceCubeParent.gameObject.activeInHierarchy);
		// 3.2 s is long enough for the ice to shatter; then neither the guard, nor his ragdoll,
		// nor the ice doll remains. The guard, the drone and the iced guard make three kills.
		Engine.Run(3.2f);
		Assert.False(next.gameObject.activeSelf);
		Assert.False(next.healthScript.ragdoll.gameObject.activeSelf);
		Assert.True(next.healthScript.frozenStatusEffect.iceDoll.Destroyed);
		Assert.Equal(3, room.enemiesKilled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FrozenSlowsAndStopsCorrodedEatsHealthShockedStunsAndTicks()
	{
		Fight(() => new[] { Scenes.EnemySpawner(new Vector3(-3f, 0f, 22f), new Vector3(-3f, 0f, 18f), Scenes.OfficerPrefab()),
			Scenes.EnemySpawner(new Vector3(0f, 0f, 22f), new Vector3(0f, 0f, 18f), Scenes.OfficerPrefab()),
			Scenes.EnemySpawner(new Vector3(3f, 0f, 22f), new Vector3(3f, 0f, 18f), Scenes.OfficerPrefab()) });
		Enemy_Controller_Base frozen = room.EnemyList[0], corroded = room.EnemyList[1], shocked = room.EnemyList[2];
		// All three officers must be targetable before any effect is applied.
		RunUntil(() => room.EnemyList.TrueForAll(e => e.healthScript.GetIsTargetable()), 6f);

		//half frozen he slows down; fully frozen he stops where he stands
		NavMeshAgent agent = frozen.GetComponent<NavMeshAgent>();
		float speed = agent.speed;
		// Two doses of 50: the first must lower the agent's speed, the second must make the effect
		// active.
		frozen.healthScript.frozenStatusEffect.AddEffectAmount(50);
		Assert.True(agent.speed < speed);
		frozen.healthScript.frozenStatusEffect.AddEffectAmount(50);
		Assert.True(frozen.healthScript.frozenStatusEffect.StatusEffectActive);
		Vector3 frozenAt = frozen.transform.position;

		//acid eats his health a tick at a time
		corroded.healthScript.corrodedStatusEffect.AddEffectAmount(20);
		int corrodedHealth = corroded.healthScript.CurHealth;

		//shocked, he stands twitching and loses health
		shocked.healthScript.shockedStatusEffect.AddEffectAmount(40);
		// The state recorded right after the shock must be unchanged 2 s later, and his health
		// must drop by more than 2.
		string stunnedIn = State(shocked);
		Engine.Run(2f);
		// Frozen means exactly the same position after 2 s, not just a nearby one.
		Assert.Equal(frozenAt, frozen.transform.position);
		Assert.True(corroded.healthScript.CurHealth < corrodedHealth);
		Assert.Equal(stunnedIn, State(shocked));
		Assert.True(shocked.healthScript.CurHealth < shocked.healthScript.maxHealth - 2);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ALethalDoseOfAcidCountsOneKill()
	{
		Fight(() => new[] { Scenes.EnemySpawner(new Vector3(-3f, 0f, 22f), new Vector3(-3f, 0f, 18f), Scenes.GuardPrefab(), Scenes.GuardPrefab()) });
		Enemy_Controller_Base guard = room.EnemyList[0];
		RunUntil(() => guard.healthScript.GetIsTargetable(), 6f);
		// A dose equal to max health kills at once, without a frame, and the room counts exactly
		// one kill even though the spawner holds a second guard.
		guard.healthScript.corrodedStatusEffect.AddEffectAmount(guard.healthScript.maxHealth);
		Assert.False(guard.gameObject.activeSelf);
		Assert.Equal(1, room.enemiesKilled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FenceBusAndChopperSpawnersReleaseTheirEnemiesAndTheRoomCountsThem()
	{
		Level_EnemySpawner_Bus bus = null;
		Level_EnemySpawner_Chopper chopper = null;
		GameObject guard = Scenes.GuardPrefab();
		// All six enemies come from one guard prefab: two from the fence, two from the bus and two
		// from the chopper's spawner.
		Fight(() => new[] { Scenes.FenceSpawner(new Vector3(-4f, 0f, 22f), new Vector3(-4f, 0f, 18f), guard, guard) }, () =>
		{
			bus = Scenes.BusSpawner(new Vector3(4f, 0f, 22f), new Vector3(4f, 0f, 18f), guard, guard);
			chopper = Scenes.ChopperSpawner(new Vector3(0f, 0f, 24f), 1f,
				Scenes.EnemySpawner(new Vector3(0f, 0f, 24f), new Vector3(0f, 0f, 19f), guard, guard));
			room.busSpawners = new[] { bus };
			room.chopperSpawners = new[] { chopper };
		});
		Assert.Equal(6, room.TotalEnemies);

		//the fence and the bus let all theirs out without a kill; the chopper's first wave lands after its fly-in
		Engine.Run(5f);
		// After 5 s the fence's and bus's four are out, plus one from the chopper, and one still
		// waits in the chopper's queue.
		Assert.Equal(5, room.EnemyList.Count);
		Assert.Empty(bus.enemySpawner.SpawnQueue);
		Assert.Single(chopper.enemySpawners[0].SpawnQueue);

		//each kill counts; the chopper's next wave comes once its wave is down; the last kill clears the room
		for(float t = 0f; t < 20f && !room.cleared; t += 0.5f)
		{
			foreach(Enemy_Controller_Base enemy in room.EnemyList.ToArray())
			{
				if(enemy.healthScript.GetIsTargetable())
				{
					enemy.healthScript.SetDamage(enemy.healthScript.maxHealth, true);
				}
			}
			Engine.Run(0.5f);
		}
		Assert.Equal(6, room.enemiesKilled);
		Assert.True(room.cleared);
		Assert.False(chopper.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ExplosionHurtsWhatIsInReachAndInSightPushesRagdollsAndSparesThePlayer()
	{
		Level_Factory_ProductionLine line = null;
		// Guards at x -2, 4 and -5; the wall on the obstacle layer at x 3.5, z 16 shields the
		// guard at x 4 from the blast.
		Fight(() => new[] { Scenes.EnemySpawner(new Vector3(-2f, 0f, 22f), new Vector3(-2f, 0f, 18f), Scenes.GuardPrefab()),
			Scenes.EnemySpawner(new Vector3(4f, 0f, 22f), new Vector3(4f, 0f, 18f), Scenes.GuardPrefab()),
			Scenes.EnemySpawner(new Vector3(-5f, 0f, 22f), new Vector3(-5f, 0f, 18f), Scenes.GuardPrefab()) }, () =>
		{
			line = Scenes.ProductionLine(new Vector3(-4f, 0f, 13f));
			Scenes.Box("Wall", new Vector3(3.5f, 1f, 16f), new Vector3(4f, 2f, 0.5f)).gameObject.layer = Scenes.obstacleLayer;
		});
		line.Init();
		Enemy_Controller_Base open = room.EnemyList[0], sheltered = room.EnemyList[1], dead = room.EnemyList[2];
		// Waits until all three are targetable and more than 3 s have passed since the level
		// loaded.
		RunUntil(() => room.EnemyList.TrueForAll(e => e.healthScript.GetIsTargetable()) && Time.timeSinceLevelLoad > 3f, 6f);
		// The third guard is killed first, so his ragdoll is in the room; one step later its
		// velocity is taken as the baseline for the push.
		dead.healthScript.SetDamage(dead.healthScript.maxHealth, true);
		Rigidbody body = dead.healthScript.ragdoll.modelMesh.rigidbody;
		Engine.Step();
		Vector3 velocity = body.velocity;
		int playerHealth = level.player.health.CurHealth;

		//an explosion in the room: the guard in the open dies, the one behind the wall and the player are spared
		Level_Explosion explosion = Level_Manager.explosions[0];
		explosion.transform.position = open.transform.position + new Vector3(1f, 0.5f, -3f);
		explosion.gameObject.SetActive(true);
		Engine.Run(0.2f);

		Assert.False(open.gameObject.activeSelf);
		Assert.Equal(sheltered.healthScript.maxHealth, sheltered.healthScript.CurHealth);
		Assert.True(line.CurHealth < line.maxHealth);
		Assert.Equal(playerHealth, level.player.health.CurHealth);
		Assert.Equal(2, room.enemiesKilled);
		// The change in velocity must point from the explosion toward the ragdoll, meaning it was
		// pushed away.
		Assert.True(Vector3.Dot(body.velocity - velocity, body.transform.position - explosion.transform.position) > 0f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TurretFiresAtThePlayerItsLaserFindsAndItsSwitchTurnsItOff()
	{
		Level_Turret turret = null;
		Level_TurretSwitch turretSwitch = null;
		Engine.LoadScene(() =>
		{
			// A level with a single far objective and no rooms, so the turret is the only threat.
			level = Scenes.Level(new Level_Objective[] { Scenes.ObjectiveTrigger("Turn the turret off", new Vector3(0f, 1f, 40f), new Vector3(4f, 2f, 2f)) },
				new Level_Room[0], new Vector3(0f, 0f, 2f));
			// The turret starts facing aside, so it must sweep before its laser finds the player.
			turret = Scenes.Turret(new Vector3(0f, 0f, 14f), Quaternion.LookRotation(new Vector3(-0.5f, 0f, -1f)));
			turretSwitch = Scenes.TurretSwitch(turret, new Vector3(3f, 1f, 2f), level.hud.actionButton);
		});
		//it sweeps until its laser falls on the player, then fires at him
		Engine.Step();
		// The rotation after the first frame is the baseline; finding the player must take a sweep
		// of more than 10 degrees.
		Quaternion start = turret.rotationRoot.rotation;
		RunUntil(() => level.player.health.CurHealth < level.player.health.maxHealth, 10f);
		Assert.True(Quaternion.Angle(start, turret.rotationRoot.rotation) > 10f);
		Assert.True(level.player.health.CurHealth < level.player.health.maxHealth);

		//at the switch the action button shows; pressing it turns the turret off
		Assert.False(level.hud.actionButton.button.gameObject.activeSelf);
		// Three units along x bring the player next to the switch at x 3, where the action button
		// must appear.
		level.player.controller.controller.Move(new Vector3(3f, 0f, 0f));
		Engine.Step();
		Assert.True(level.hud.actionButton.button.gameObject.activeSelf);
		Engine.Click(level.hud.actionButton.button);
		// The laser's LineRenderer is turned off at once, and in the next 3 s the player takes no
		// further damage.
		Assert.False(turret.GetComponent<LineRenderer>().enabled);
		int health = level.player.health.CurHealth;
		Engine.Run(3f);
		Assert.Equal(health, level.player.health.CurHealth);
		Assert.Empty(Engine.exceptions);
	}
}
