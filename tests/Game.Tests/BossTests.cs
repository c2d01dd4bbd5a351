using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
	[Fact]
	public void B1_TurretShellsHurtThePlayerARepairmanRestoresAGeneratorAndAllGeneratorsDownEndTheFight()
	{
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
		Assert.Empty(Engine.exceptions);
	}
}
