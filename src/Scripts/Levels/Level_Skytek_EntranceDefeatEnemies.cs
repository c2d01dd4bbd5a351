/*
 * Tracks one room's kills as a level objective: while active and not complete, Update rewrites the
 * objective text each frame, the level manager's room-cleared event completes it for the matching
 * room only, and a player respawn shows zero kills.
 */
using UnityEngine;

/// <summary>
/// Defeat enemies objective inherited from the base objective class, tracks enemies slain in a room.
/// </summary>
public class Level_Skytek_EntranceDefeatEnemies : Level_Objective {
	public Level_Room room;		// Room to have enemies condition.


	protected override void Awake () {
		base.Awake();
	}

	protected override void OnEnable () {
		base.OnEnable();

		// Handlers are added here and removed in OnDisable, so events only reach enabled
		// objectives.
		Level_Manager.Instance.onRoomCleared += HandleRoomCleared;
		Player_Health.onPlayerRespawn += HandlePlayerRespawn;
	}

	protected override void OnDisable () {
		base.OnDisable();

		Level_Manager.Instance.onRoomCleared -= HandleRoomCleared;
		Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
	}

	protected override void OnDestroy () {
		base.OnDestroy();
	}

	protected override void Start () {
		base.Start();
	}

	protected override void Update () {
		base.Update();

		// With 3 of 10 enemies killed, the text reads objectiveText followed by "3/10".
		if (m_active && !m_complete)
			Level_Manager.Instance.objectiveGUI.SetText(objectiveText + " " + room.enemiesKilled + "/" + room.TotalEnemies);
	}


	public override void SetActive () {
		base.SetActive();

		m_active = true;
		m_complete = false;
	}

	public override void SetComplete () {
		base.SetComplete();

		m_active = false;
		m_complete = true;
	}

	// EventHandlers //
	private void HandleRoomCleared (Level_Room room) {
		// Clears of any other room are ignored.
		if (this.room == room) {
			SetComplete();
		}
	}

	private void HandlePlayerRespawn () {
		if (m_active && !m_complete)
			Level_Manager.Instance.objectiveGUI.SetText(objectiveText + " " + 0 + "/" + room.TotalEnemies);
	}
}
