// A room fight: the Level_Room the player walks into, its doors and enemy spawners, and the plain guard that they release.
using UnityEngine;

public static partial class Scenes
{
	public static int ragdollLayer = LayerMask.NameToLayer("Ragdoll");

	// The guard's pooled pistol bullet.
	public static GameObject EnemyBulletPrefab()
	{
		GameObject bullet = Engine.CreatePrefab("EnemyPistolBullet");
		bullet.AddComponent<Rigidbody>().useGravity = false;
		Enemy_Projectile_Pistol projectile = bullet.AddComponent<Enemy_Projectile_Pistol>();
		projectile.collisionLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		projectile.speed = 40f;
		projectile.damage = 5;
		projectile.distance = 30f;
		return bullet;
	}

	// A spawner at position whose enemies walk out to moveTarget, in the order of the prefabs given.
	public static Enemy_Spawner EnemySpawner(Vector3 position, Vector3 moveTarget, params GameObject[] enemyPrefabs)
	{
		GameObject go = Obj("EnemySpawner", null, position);
		Enemy_Spawner spawner = go.AddComponent<Enemy_Spawner>();
		spawner.enemyPrefabs = enemyPrefabs;
		spawner.spawnPosition = go.transform;
		spawner.moveTaget = Obj("MoveTarget", go.transform, moveTarget).transform;
		return spawner;
	}

	// A room: a trigger box the player walks into, a door at each end along z, and its spawners. Call inside Engine.LoadScene.
	public static Level_Room Room(string name, Vector3 center, Vector3 size, params Enemy_Spawner[] spawners)
	{
		BoxCollider box = Box(name, center, size, true);
		box.gameObject.layer = 2;
		Level_Room room = box.gameObject.AddComponent<Level_Room>();
		room.enemySpawners = spawners;
		room.chopperSpawners = new Level_EnemySpawner_Chopper[0];
		room.busSpawners = new Level_EnemySpawner_Bus[0];
		room.nonSpawnableEnemies = new Enemy_Controller_Base[0];
		room.doorOpenClips = new AudioClip[] { new AudioClip { name = "doorOpen" } };
		room.doorCloseClips = new AudioClip[] { new AudioClip { name = "doorClose" } };
		room.doors = new Level_Room.Door[2];
		for(int i = 0; i < 2; i++)
		{
			GameObject door = Obj(name + " Door" + i, null, center + new Vector3(0f, 0f, (i == 0 ? -0.5f : 0.5f) * size.z));
			room.doors[i] = new Level_Room.Door();
			room.doors[i].gameObject = door;
			room.doors[i].doorAnimator = door.AddComponent<Animator>();
			room.doors[i].doorAudio = Audio(door);
		}
		return room;
	}
}
