/*
 * Checks a room fight end to end. Walking in makes the room current and closes both its doors, and
 * the three guards from two spawners come out while the player holds fire. The last kill marks the
 * room cleared, raises onRoomCleared, shows the sector-clear message and opens the doors again.
 */
using UnityEngine;
using Xunit;

public class RoomFightTests : GameTest
{
	[Fact]
	public void EnteringARoomClosesItsDoorsAndTheLastKillClearsIt()
	{
		Level_Room room = null;
		LevelScene level = LoadLevel(() =>
		{
			GameObject guard = Scenes.GuardPrefab();
			room = Scenes.Room("Room", new Vector3(0f, 1f, 10f), new Vector3(12f, 2f, 6f),
				Scenes.EnemySpawner(new Vector3(-1.5f, 0f, 16f), new Vector3(-1.5f, 0f, 13f), guard, guard),
				Scenes.EnemySpawner(new Vector3(1.5f, 0f, 16f), new Vector3(1.5f, 0f, 13f), guard));
			return new[] { room };
		});
		Level_Room clearedRoom = null;
		// The handler records which room the manager reports as cleared, to compare with this one
		// at the end.
		level.manager.onRoomCleared += r => clearedRoom = r;
		Engine.Run(0.3f);
		Assert.Null(level.manager.CurrentRoom);
		Assert.False(room.doors[0].doorAnimator.GetBool("close"));

		//the player walks in through the door
		level.player.controller.controller.Move(new Vector3(0f, 0f, 6f));
		Engine.Step();
		Assert.Same(room, level.manager.CurrentRoom);
		Assert.True(room.doors[0].doorAnimator.GetBool("close") && room.doors[1].doorAnimator.GetBool("close"));
		// TotalEnemies counts all three guards, while EnemyList so far holds the two spawned, one
		// from each spawner.
		Assert.Equal(3, room.TotalEnemies);
		Assert.Equal(2, room.EnemyList.Count);

		//he holds fire until the room is clear; the spawners release one enemy at a time
		level.hud.fireButton.OnPointerDown();
		int mostAtOnce = 0;
		// The loop stops once the room is cleared or after 30 s of game time. mostAtOnce keeps the
		// peak count of active guards, which must stay at 2 with the spawners sending one at a
		// time.
		for(float t = 0f; t < 30f && !room.cleared; t += Engine.frameTime)
		{
			Engine.Step();
			mostAtOnce = Mathf.Max(mostAtOnce, room.EnemyList.FindAll(e => e.gameObject.activeSelf).Count);
		}

		Assert.Empty(Engine.exceptions);
		Assert.Equal(3, room.enemiesKilled);
		Assert.Equal(2, mostAtOnce);
		Assert.True(room.cleared);
		Assert.Same(room, clearedRoom);
		Assert.True(level.hud.sectorClear.messageText.enabled);
		Assert.False(room.doors[0].doorAnimator.GetBool("close") || room.doors[1].doorAnimator.GetBool("close"));
	}
}
