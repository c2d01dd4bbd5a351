using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests : GameTest
{
	/// <summary>
	/// Set by Arm during the scene load. Guard(i) reads its EnemyList.
	/// </summary>
	Level_Room room;

	// A level whose player carries the given weapon, in a room with a guard standing at each position; run until
	// the guards are out and the level's explosions are live.
	LevelScene Arm(GameObject weapon, params Vector3[] guards)
	{
		// A fresh guard prefab for each position.
		return Arm(weapon, () => Scenes.GuardPrefab(), guards);
	}

	LevelScene Arm(GameObject weapon, System.Func<GameObject> guard, params Vector3[] guards)
	{
		LevelScene level = null;
		Engine.LoadScene(() =>
		{
			// Each spawner starts and stands at the same point, so its guard stays where it is
			// placed.
			Enemy_Spawner[] spawners = guards.Select(g => Scenes.EnemySpawner(g, g, guard())).ToArray();
			room = Scenes.Room("Room", new Vector3(0f, 1f, 10f), new Vector3(40f, 2f, 40f), spawners);
			level = ExitLevel(room);
			// Replacing weaponPrefabs leaves the player with only this weapon.
			level.player.weapons.weaponPrefabs = new[] { weapon };
		});
		// 3.5 s lets the guards come out and the explosions come live.
		Engine.Run(3.5f);
		return level;
	}

	// A level with the player at the origin and its one objective far off; call inside the scene's load.
	static LevelScene ExitLevel(params Level_Room[] rooms)
	{
		// The exit at z 90 lies beyond the 40-deep room, so walking in the room does not end the
		// level.
		return Scenes.Level(new Level_Objective[] { Scenes.ObjectiveTrigger("Exit", new Vector3(0f, 1f, 90f), Vector3.one) }, rooms, Vector3.zero);
	}

	Enemy_Health_Base Guard(int i)
	{
		return room.EnemyList[i].healthScript;
	}

	void Fire(LevelScene level, float seconds)
	{
		level.hud.fireButton.OnPointerDown();
		Engine.Run(seconds);
		level.hud.fireButton.OnPointerUp();
	}

	[Fact]
	public void PistolShotsHitALockedGuardFarAway()
	{
		LevelScene level = Arm(Scenes.PistolPrefab(), new Vector3(-3f, 0f, 18f));
		Player_Weapon_Base pistol = level.player.weapons.currentWeapon;
		// The nearest guard is locked before any shot.
		Assert.Same(room.EnemyList[0].transform, level.player.targeting.TargetTransform);

		Fire(level, 1f);
		Engine.Run(0.5f);
		// Shots fired are counted from ammo used.
		int shots = pistol.startAmmo - pistol.CurAmmo;
		Assert.True(shots >= 4);
		//every shot strikes the guard standing 15 m away, in the body rather than grazing the floor at his feet
		Assert.Equal(Guard(0).maxHealth - 10 * shots, Guard(0).CurHealth);
		Assert.InRange(Guard(0).hitPoint.y, 0.5f, 1.5f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void SMGSpreadGrowsWhileFiringAndSettlesAfter()
	{
		LevelScene level = Arm(Scenes.SMGPrefab(), new Vector3(0f, 0f, 10f));
		Player_Weapon_SMG smg = (Player_Weapon_SMG)level.player.weapons.currentWeapon;
		Transform muzzle = smg.muzzle;
		//the largest angle between a bullet's flight and the aim at the guard, over a stretch of firing
		System.Func<float, float> spread = seconds =>
		{
			float max = 0f;
			for(float t = 0f; t < seconds; t += Engine.frameTime)
			{
				Engine.Step();
				foreach(Player_Projectile_Base bullet in smg.projectiles.Where(b => b.gameObject.activeSelf))
					max = Mathf.Max(max, Vector3.Angle(bullet.GetComponent<Rigidbody>().velocity, Guard(0).hitBox.bounds.center - muzzle.position));
			}
			return max;
		};

		level.hud.fireButton.OnPointerDown();
		// The first measure covers 0.3 s. The 0.9 s after it is skipped, so later measures 1.2 to
		// 1.8 s into the burst.
		float first = spread(0.3f);
		spread(0.9f);
		float later = spread(0.6f);
		level.hud.fireButton.OnPointerUp();
		// 2 s off the trigger lets the spread settle before firing again.
		Engine.Run(2f);
		level.hud.fireButton.OnPointerDown();
		float again = spread(0.3f);

		// Later spread is over twice the first, and after the rest it is under half of later.
		Assert.True(later > 2f * first && again < later / 2f);
		Assert.True(Guard(0).CurHealth < Guard(0).maxHealth);
	}

	[Fact]
	public void SMGFiredWithNoTargetKeepsItsAim()
	{
		LevelScene level = Arm(Scenes.SMGPrefab());
		Transform muzzle = level.player.weapons.currentWeapon.muzzle;
		Vector3 aim = muzzle.forward;
		Fire(level, 2f);
		Assert.True(Vector3.Angle(aim, muzzle.forward) < 0.01f);
	}

	[Fact]
	public void ExplosiveShotgunFiresEightPelletsThatExplode()
	{
		LevelScene level = Arm(Scenes.ExplosiveShotgunPrefab(), new Vector3(0f, 0f, 8f));
		// The wall at z 11 behind the guard at 8 catches pellets that miss him.
		Scenes.Box("Wall", new Vector3(0f, 1f, 11f), new Vector3(20f, 4f, 1f));
		Player_Weapon_Base shotgun = level.player.weapons.currentWeapon;

		//each pellet takes an explosion from the level's pool where it strikes the guard or the wall behind him
		System.Collections.Generic.HashSet<Level_Explosion> exploded = new System.Collections.Generic.HashSet<Level_Explosion>();
		level.hud.fireButton.OnPointerDown();
		for(float t = 0f; t < 1.5f; t += Engine.frameTime)
		{
			Engine.Step();
			// Releasing after the first step fires a single shell.
			level.hud.fireButton.OnPointerUp();
			exploded.UnionWith(Level_Manager.explosions.Where(e => e.gameObject.activeSelf));
		}
		Assert.Equal(shotgun.startAmmo - 1, shotgun.CurAmmo);
		Assert.Equal(8, exploded.Count);
		// The 10.6 bound reaches the wall's near face.
		Assert.All(exploded, e => Assert.InRange(e.transform.position.z, 7f, 10.6f));
		Assert.True(Guard(0).CurHealth < Guard(0).maxHealth);
	}

	[Fact]
	public void HeldFireLaunchesEightPelletsForEveryShellItUses()
	{
		GameObject prefab = Scenes.ExplosiveShotgunPrefab();
		// 120 per minute is one shell every 0.5 s, so several shells go off in the 3 s held.
		prefab.GetComponent<Player_Weapon_ExplosiveShotgun>().fireRatePerMinute = 120;
		LevelScene level = Arm(prefab, new Vector3(0f, 0f, 8f));
		Scenes.Box("Wall", new Vector3(0f, 1f, 11f), new Vector3(20f, 4f, 1f));
		Player_Weapon_ExplosiveShotgun shotgun = (Player_Weapon_ExplosiveShotgun)level.player.weapons.currentWeapon;
		//a pellet is launched each time it goes from the pool into the air
		int launched = 0;
		bool[] flying = new bool[shotgun.projectiles.Length];
		level.hud.fireButton.OnPointerDown();
		for(float t = 0f; t < 5f; t += Engine.frameTime)
		{
			Engine.Step();
			if(t > 3f)
				level.hud.fireButton.OnPointerUp();
			for(int i = 0; i < flying.Length; i++)
			{
				// A launch is counted on each change from inactive to active, so pooled pellets
				// count once per flight.
				launched += shotgun.projectiles[i].gameObject.activeSelf && !flying[i] ? 1 : 0;
				flying[i] = shotgun.projectiles[i].gameObject.activeSelf;
			}
		}
		// More than two shells, so the 8-per-shell rule is checked over several shots.
		Assert.True(shotgun.CurAmmo < shotgun.startAmmo - 2);
		// For example, 5 shells used means 40 launches.
		Assert.Equal(8 * (shotgun.startAmmo - shotgun.CurAmmo), launched);
	}

	[Fact]
	public void MinigunHitsSpinsUpThenOverheatsAndStaysLockedUntilItCools()
	{
		LevelScene level = Arm(Scenes.MinigunPrefab(), new Vector3(0f, 0f, 8f));
		Player_Weapon_Minigun minigun = (Player_Weapon_Minigun)level.player.weapons.currentWeapon;
		// The barrel starts white and turns red once overheated.
		Assert.Equal(Color.white, minigun.barrelRenderer.material.GetColor("_Color"));
		level.hud.fireButton.OnPointerDown();
		Engine.Run(0.5f);
		Assert.True(Guard(0).CurHealth < Guard(0).maxHealth);

		//past overheatDelay the barrel spins up from minFireRate as it heats, no slower than before it
		Engine.Run(1f);
		// This counts rounds fired from 1.5 to 2.0 s of holding, compared with 2.2 to 2.7 s below.
		int ammo = minigun.CurAmmo;
		Engine.Run(0.5f);
		int before = ammo - minigun.CurAmmo;
		Engine.Run(0.2f);
		ammo = minigun.CurAmmo;
		Engine.Run(0.5f);
		int slow = ammo - minigun.CurAmmo;
		Assert.True(before <= slow);
		Engine.Run(1.7f);
		// This counts rounds from 4.4 to 4.9 s, which must outpace the 2.2 to 2.7 s count.
		ammo = minigun.CurAmmo;
		Engine.Run(0.5f);
		Assert.True(ammo - minigun.CurAmmo > slow);
		//overheatTime on, it overheats: red barrel, no more shots while held
		Engine.Run(0.3f);
		Assert.Equal(Color.red, minigun.barrelRenderer.material.GetColor("_Color"));
		ammo = minigun.CurAmmo;
		Engine.Run(2f);
		Assert.Equal(ammo, minigun.CurAmmo);
		//cooled down, it fires again
		Engine.Run(1.5f);
		Assert.True(minigun.CurAmmo < ammo);
	}

	[Fact]
	public void AcidgunCorrodesTheGuardAndSplashesTheOneBehind()
	{
		// The second guard stands 1.5 behind the first, in the splash of a blob that hits him.
		LevelScene level = Arm(Scenes.AcidgunPrefab(), new Vector3(0f, 0f, 8f), new Vector3(0f, 0f, 9.5f));
		// 0.1 s fires a single blob, as the ammo check below confirms.
		Fire(level, 0.1f);
		Engine.Run(0.4f);
		Assert.True(Guard(0).corrodedStatusEffect.StatusEffectActive);
		Assert.True(Guard(1).CurHealth < Guard(1).maxHealth);
		//the acid keeps eating him after the hit
		int health = Guard(0).CurHealth;
		Engine.Run(0.5f);
		Assert.True(Guard(0).CurHealth < health);
		Assert.Equal(level.player.weapons.currentWeapon.startAmmo - 1, level.player.weapons.currentWeapon.CurAmmo);
	}

	[Fact]
	public void ABlobThatStrikesAGuardCorrodesHimOnceNotAgainByItsSplash()
	{
		LevelScene level = Arm(Scenes.AcidgunPrefab(), new Vector3(0f, 0f, 8f));
		level.hud.fireButton.OnPointerDown();
		Engine.Step();
		level.hud.fireButton.OnPointerUp();
		// Waits up to 30 frames for the blob to land.
		for(int i = 0; i < 30 && Guard(0).CurHealth == Guard(0).maxHealth; i++)
			Engine.Step();
		// Exactly 20: the strike alone, with nothing added by its own splash.
		Assert.Equal(Guard(0).maxHealth - 20, Guard(0).CurHealth);
	}

	[Fact]
	public void IcegunSlowsAndFreezesTheGuardThenAFrozenGenerator()
	{
		Level_Arena_GeneratorFrozenEffect generator = null;
		LevelScene level = Arm(Scenes.IcegunPrefab(), () =>
		{
			// The generator stands behind the guard on the same line, so the ray reaches it once
			// he is gone.
			BoxCollider box = Scenes.Box("Generator", new Vector3(0f, 1.8f, 12f), new Vector3(2f, 2f, 1f));
			generator = box.gameObject.AddComponent<Level_Arena_GeneratorFrozenEffect>();
			generator.hitBox = box;
			generator.maxEffectAmount = 20;
			generator.meshRenderer = box.gameObject.AddComponent<MeshRenderer>();
			generator.frozenMaterial = new Material(Shader.Find("Frozen"));
			generator.electroParticles = box.gameObject.AddComponent<ParticleSystem>();
			generator.iceCubeParent = Scenes.Obj("IceCubes", box.transform).transform;
			Scenes.Obj("IceCube", generator.iceCubeParent);
			// The empty arrays give the generator no cables to act on.
			generator.cableParicles = new ParticleSystem[0];
			generator.cableDeathTriggers = new Collider[0];
			generator.enabledAudio = Scenes.Audio(box.gameObject);
			return Scenes.GuardPrefab();
		}, new Vector3(0f, 0f, 8f));
		NavMeshAgent agent = room.EnemyList[0].GetComponent<NavMeshAgent>();
		float speed = agent.speed;
		level.hud.fireButton.OnPointerDown();
		Engine.Run(0.5f);
		// Within 0.5 s the ice slows his NavMeshAgent.
		Assert.True(agent.speed < speed);

		Engine.Run(2.5f);
		Assert.True(Guard(0).frozenStatusEffect.StatusEffectActive);
		// Frozen, he can no longer be targeted.
		Assert.False(Guard(0).GetIsTargetable());
		//frozen solid, he shatters; the ray then reaches the generator behind him
		Engine.Run(3.5f);
		Assert.Equal(1, room.enemiesKilled);
		Assert.True(Guard(0).frozenStatusEffect.iceDoll.Destroyed);
		Engine.Run(1f);
		Assert.True(generator.StatusEffectActive);
	}

	[Fact]
	public void ElectrogunShocksTheGuardAndChainsToTheNextWithLightning()
	{
		LevelScene level = Arm(Scenes.ElectrogunPrefab(), new Vector3(0f, 0f, 8f), new Vector3(2.5f, 0f, 10f));
		level.hud.fireButton.OnPointerDown();
		Engine.Run(0.5f);
		Assert.True(Guard(0).shockedStatusEffect.StatusEffectActive);
		Assert.True(Guard(1).CurHealth < Guard(1).maxHealth);
		//a bolt from the muzzle to the guard and one on to the next
		Assert.Equal(2, Object.FindObjectsOfType<FX_LightningBolt>().Count(b => b.GetComponent<LineRenderer>().enabled));
	}

	[Fact]
	public void AGuardListedBeforeTheTargetTakesTheChainsDoubleShock()
	{
		// The listed order is swapped, so the nearer guard at index 1 is the target.
		LevelScene level = Arm(Scenes.ElectrogunPrefab(), new Vector3(2.5f, 0f, 10f), new Vector3(0f, 0f, 8f));
		Assert.Same(room.EnemyList[1].transform, level.player.targeting.TargetTransform);
		level.hud.fireButton.OnPointerDown();
		Engine.Run(0.5f);
		//he takes twice the target's shock, as the next in a chain does
		Assert.Equal(2 * Guard(1).shockedStatusEffect.CurEffectAmount, Guard(0).shockedStatusEffect.CurEffectAmount);
	}

	// A guard that holds his ground when the player comes close.
	static GameObject HoldingGuard()
	{
		GameObject prefab = Scenes.GuardPrefab();
		// A minAttackDistance of 0 keeps him from backing away.
		prefab.GetComponent<Enemy_Controller_Guard>().minAttackDistance = 0f;
		return prefab;
	}

	[Fact]
	public void MeleeHitsTheGuardInReachAndInFrontOnceASwing()
	{
		// One guard stands in front of the player within reach and one behind.
		LevelScene level = Arm(Scenes.PistolPrefab(), HoldingGuard, new Vector3(0f, 0f, 1.5f), new Vector3(0f, 0f, -1.5f));
		Player_Weapon_Base pistol = level.player.weapons.currentWeapon;
		level.hud.fireButton.OnPointerDown();
		Engine.Run(0.9f);

		Assert.True(level.player.animator.InMelee);
		// One blow of 50 to the guard in front. The guard behind is untouched and no ammo is used.
		Assert.Equal(Guard(0).maxHealth - 50, Guard(0).CurHealth);
		Assert.Equal(Guard(1).maxHealth, Guard(1).CurHealth);
		Assert.Equal(pistol.startAmmo, pistol.CurAmmo);
		//the swing ends with the one blow
		level.hud.fireButton.OnPointerUp();
		Engine.Run(0.3f);
		Assert.False(level.player.animator.InMelee);
		Assert.Equal(Guard(0).maxHealth - 50, Guard(0).CurHealth);
	}

	[Fact]
	public void ASwingThatMissesEndsAndNoBlowLandsWhenHeWalksBackUpToTheGuard()
	{
		LevelScene level = Arm(Scenes.PistolPrefab(), HoldingGuard, new Vector3(0f, 0f, 1.5f));
		//the swing starts with the stick pulled back: he is out of reach when the blow would land
		Input.SetTouches(Finger(0, 300f, 300f, TouchPhase.Began));
		level.hud.fireButton.OnPointerDown();
		Engine.Step();
		// Dragging the stick down from 300 to 100 walks him backward during the swing.
		Input.SetTouches(Finger(0, 300f, 100f, TouchPhase.Moved));
		Engine.Run(0.1f);
		level.hud.fireButton.OnPointerUp();
		Engine.Run(0.9f);

		// The stick pushed up walks him forward to the guard.
		Input.SetTouches(Finger(0, 300f, 500f, TouchPhase.Moved));
		Engine.Run(1f);
		Assert.True(Vector3.Distance(level.player.root.transform.position, Guard(0).transform.position) < 1.5f);
		Assert.Equal(Guard(0).maxHealth, Guard(0).CurHealth);
	}

	[Fact]
	public void AnEmptyWeaponSwitchesToOneWithAmmoAndRespawnRefills()
	{
		//level select's way to all the weapons: Test_AddAllWeapons on the save object across the level load
		LevelScene level = null;
		// The component sits on the serializer object in the first scene and carries across the
		// load to level 1.
		Engine.LoadScene(() => Scenes.Serializer().gameObject.AddComponent<Test_AddAllWeapons>());
		Engine.RegisterLevel(1, () =>
		{
			level = ExitLevel();
			level.player.weapons.weaponPrefabs = Scenes.WeaponPrefabs();
		});
		Application.LoadLevel(1);
		Engine.Run(1.5f);
		Player_WeaponController weapons = level.player.weapons;
		Assert.Equal(new[] { typeof(Player_Weapon_Pistol), typeof(Player_Weapon_SMG), typeof(Player_Weapon_ExplosiveShotgun),
			typeof(Player_Weapon_Minigun), typeof(Player_Weapon_Acidgun), typeof(Player_Weapon_Icegun), typeof(Player_Weapon_Electrogun) },
			weapons.weapons.Select(w => w.GetType()));
		// The last weapon, index 6, is held on arrival.
		Assert.Same(weapons.weapons[6], weapons.currentWeapon);

		//the weapons menu's switch: the model swaps halfway through the switch clip
		weapons.SwitchWeapon(0);
		Engine.Run(0.4f);
		// At 0.4 s the old weapon is still held. By 0.6 s the swap has happened.
		Assert.Same(weapons.weapons[6], weapons.currentWeapon);
		Engine.Run(0.2f);
		Assert.Same(weapons.weapons[0], weapons.currentWeapon);
		Assert.True(weapons.weapons[0].gameObject.activeSelf && !weapons.weapons[6].gameObject.activeSelf);
		Engine.Run(0.5f);

		//each shot uses a round; the empty pistol gives way to the SMG
		Fire(level, 12.5f);
		Assert.Equal(0, weapons.weapons[0].CurAmmo);
		Assert.Same(weapons.weapons[1], weapons.currentWeapon);

		//a pickup adds up to maxAmmo; a respawn gives back startAmmo
		weapons.weapons[0].OnAmmoPickup(500);
		Assert.Equal(weapons.weapons[0].maxAmmo, weapons.weapons[0].CurAmmo);
		// Damage equal to maxHealth kills him, and 8 s covers the respawn.
		level.player.health.SetDamage(level.player.health.maxHealth);
		Engine.Run(8f);
		Assert.Equal(Level_Manager.GameState.Play, level.manager.gameState);
		Assert.Equal(weapons.weapons[0].startAmmo, weapons.weapons[0].CurAmmo);
	}

	[Fact]
	public void ASecondChoiceFromTheWeaponsMenuAfterTheSwapIsTheWeaponHeEndsWith()
	{
		LevelScene level = LoadLevel();
		HudMenus menus = level.hud.menus;
		Player_WeaponController weapons = level.player.weapons;
		Engine.Run(0.3f);
		weapons.UnlockWeapon(1);
		weapons.UnlockWeapon(2);
		Engine.Click(menus.switchButton);
		Engine.Click(menus.weaponSlots[1]);
		Engine.Run(0.6f);
		Assert.Same(weapons.weapons[1], weapons.currentWeapon);

		Engine.Click(menus.switchButton);
		Engine.Click(menus.weaponSlots[2]);
		// 1.2 s covers the second swap in full.
		Engine.Run(1.2f);
		Assert.Same(weapons.weapons[2], weapons.currentWeapon);
		Assert.Equal(2, weapons.CurWeaponID);
		Assert.True(weapons.weapons[2].gameObject.activeSelf && !weapons.weapons[1].gameObject.activeSelf);
	}

	[Fact]
	public void AWeaponUnlockedByItsTriggerStaysHolsteredUntilTheSwap()
	{
		LevelScene level = LoadLevel();
		Player_WeaponController weapons = level.player.weapons;
		// The trigger loads into the scene after the level and unlocks weapon 1.
		Engine.LoadScene(() => Scenes.UnlockWeaponTrigger(level, 1, new Vector3(0f, 1f, 10f), new Vector3(4f, 2f, 2f)));
		Engine.Run(0.3f);
		// The move of 8 along z carries the player into the trigger at z 10.
		level.player.controller.controller.Move(new Vector3(0f, 0f, 8f));
		Engine.Step();
		Assert.Equal(2, weapons.weapons.Count);
		// Right after the unlock the new weapon is inactive, and within 1 s the swap shows it.
		Assert.True(weapons.weapons[0].gameObject.activeSelf && !weapons.weapons[1].gameObject.activeSelf);
		Engine.Run(1f);
		Assert.True(weapons.weapons[1].gameObject.activeSelf && !weapons.weapons[0].gameObject.activeSelf);
	}

	[Fact]
	public void PracticeTargetsRiseFallWhenHitAndRiseAgain()
	{
		LevelScene level = null;
		Level_PracticeTargetTrigger trigger = null;
		Level_Arena_PracticeTarget arena = null;
		Engine.LoadScene(() =>
		{
			level = ExitLevel();
			trigger = Scenes.PracticeTargetTrigger(new Vector3(0f, 1.8f, 12f), new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 4f));
			arena = Scenes.ArenaPracticeTarget(new Vector3(10f, 1.8f, 12f));
		});
		Engine.Run(1.5f);
		RiseFallRise(level, trigger);

		// The move of 10 along x brings the player in line with the arena target at x 10.
		level.player.controller.controller.Move(new Vector3(10f, 0f, 0f));
		Engine.Run(0.5f);
		RiseFallRise(level, arena);
	}

	// The target is up; a shot brings it down; it comes up again.
	void RiseFallRise(LevelScene level, IDestructible target)
	{
		// Up is health 1 and down is 0. The target rises again within 6 s.
		Assert.Equal(1, target.GetCurHealth());
		Fire(level, 0.1f);
		Engine.Run(0.5f);
		Assert.Equal(0, target.GetCurHealth());
		Engine.Run(6f);
		Assert.Equal(1, target.GetCurHealth());
	}
}
