// The start's scripted player: one small routine shared by all levels that does what a player's fingers do, and prints
// what the game did. It pushes the move stick toward the current objective's marker, drags the view to the nearest
// enemy in reach and holds the fire button, presses the action button when it shows, switches weapons through the weapons
// menu when the current one is empty, and waits while a cutscene runs.
// A level whose scripts read another input (steering, a chopper's minigun) adds it through extraInput.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScriptedPlayer
{
	public float reach = 25f;
	public Action<ScriptedPlayer> extraInput;
	public Transform target;	//a level object that a level's input has the player face and fire at when no enemy is in reach
	public Action<string> print = Console.WriteLine;

	private bool m_stickDown, m_lookDown, m_fireDown, m_objectiveReached;
	private Vector2 m_lookPos;
	private Level_Objective m_objective;
	private Level_Manager.GameState m_state;
	/// <summary>
	/// Both start at -1 so the first frame always prints the level. Health is printed only when its
	/// tens change: 57 to 52 prints nothing, 52 to 49 prints.
	/// </summary>
	private int m_kills, m_health = -1, m_level = -1;

	// Plays frames until the loaded level leaves [firstLevel, lastLevel] or seconds run out; returns the level then loaded.
	public int Play(int firstLevel, int lastLevel, float seconds)
	{
		// Time runs in steps of Engine.frameTime, not wall time. Both bounds are checked before
		// each frame, so the loop ends after the frame that loaded a level outside the range.
		for(float t = 0f; t < seconds && Application.loadedLevel >= firstLevel && Application.loadedLevel <= lastLevel; t += Engine.frameTime)
		{
			// Each frame reports what the last step left, then sets this frame's touches and extra
			// input, then steps.
			Report();
			Touches();
			if(extraInput != null)
			{
				extraInput(this);
			}
			Engine.Step();
		}
		print("level " + Application.loadedLevel + " loaded after " + Time.time.ToString("0") + "s, exceptions " + Engine.exceptions.Count);
		return Application.loadedLevel;
	}

	private void Report()
	{
		Level_Manager manager = Level_Manager.Instance;
		if(Application.loadedLevel != m_level)
		{
			m_level = Application.loadedLevel;
			// Clearing the objective on a level change makes the new level's first objective print
			// even if it equals the old reference.
			m_objective = null;
			print("level " + m_level + " started");
		}
		if(manager == null)
		{
			return;
		}
		//the last objective's completion shows no next objective: it is printed as it happens
		if(m_objective != null && m_objective.Complete && !m_objectiveReached)
		{
			m_objectiveReached = true;
			print("objective reached: " + m_objective.objectiveText);
		}
		if(manager.CurObjective != m_objective)
		{
			m_objectiveReached = false;
			m_objective = manager.CurObjective;
			print("objective: " + (m_objective != null ? m_objective.objectiveText : "none"));
		}
		if(manager.gameState != m_state)
		{
			// The old state is printed before it is overwritten.
			print("state " + m_state + " -> " + manager.gameState + (manager.gameState == Level_Manager.GameState.GameOver ? " (player died)" : ""));
			m_state = manager.gameState;
		}
		int kills = 0;
		foreach(Level_Room room in manager.roomList)
		{
			// A null room counts as no kills.
			kills += room != null ? room.enemiesKilled : 0;
		}
		if(kills != m_kills)
		{
			m_kills = kills;
			print("enemies killed: " + kills);
		}
		if(Player_Health.Instance != null && Player_Health.Instance.CurHealth / 10 != m_health / 10)
		{
			m_health = Player_Health.Instance.CurHealth;
			print("player health " + m_health);
		}
	}

	private void Touches()
	{
		List<Touch> touches = new List<Touch>();
		Level_Manager manager = Level_Manager.Instance;
		TP_Controller player = UnityEngine.Object.FindObjectOfType<TP_Controller>();
		bool play = manager != null && manager.gameState == Level_Manager.GameState.Play && player != null && TP_Camera.Instance != null;
		Transform enemy = play ? NearestEnemy(player.transform.position) : null;
		// Fire runs before the play check, so outside play no enemy is found and the fire button
		// is let go.
		Fire(enemy != null);
		if(!play)
		{
			// Outside play both fingers are lifted; a finger that was down sends one Ended touch.
			Stick(touches, Vector2.zero, false);
			Look(touches, 0f, false);
			Input.SetTouches(touches.ToArray());
			return;
		}

		//the stick points at the objective's marker, relative to the view; the player stands while he fights
		Transform view = TP_Camera.Instance.transform;
		// With no objective this is zero. Its normalized value stays zero and its length is under
		// 0.5, so the stick stays centred.
		Vector3 toObjective = manager.CurObjective != null ? manager.CurObjective.transform.position - player.transform.position : Vector3.zero;
		// Flattened so that height does not count toward the 0.5 stop distance.
		toObjective.y = 0f;
		// This turns the world direction into the view's frame. With the view at yaw 90 and the
		// objective along world +x, local is (0, 0, 1), so the stick is pushed straight up.
		Vector3 local = Quaternion.Inverse(Quaternion.Euler(0f, view.eulerAngles.y, 0f)) * toObjective.normalized;
		Stick(touches, toObjective.magnitude > 0.5f && enemy == null ? new Vector2(local.x, local.z) : Vector2.zero, true);

		//the view turns to the enemy in reach, else to the objective
		Vector3 lookDir = enemy != null ? enemy.position - player.transform.position : toObjective;
		// DeltaAngle gives the signed shortest turn: view at 350 and target at 10 gives 20. A zero
		// direction is not passed to LookRotation.
		float yaw = lookDir.sqrMagnitude > 0f ? Mathf.DeltaAngle(view.eulerAngles.y, Quaternion.LookRotation(lookDir).eulerAngles.y) : 0f;
		// Turns of 3 degrees or less lift the finger instead of dragging it.
		Look(touches, yaw, Mathf.Abs(yaw) > 3f);
		Input.SetTouches(touches.ToArray());

		//at the marker of an objective not yet done, a tap on the objective text shows where it is now
		UnityEngine.UI.Button objectiveButton = manager.objectiveGUI.GetComponent<UnityEngine.UI.Button>();
		if(toObjective.magnitude <= 0.5f && enemy == null && objectiveButton != null && manager.CurObjective != null && !manager.CurObjective.Complete)
		{
			Engine.Click(objectiveButton);
		}

		SwitchEmptyWeapon();
		GUI_Ingame_ActionButton action = UnityEngine.Object.FindObjectOfType<GUI_Ingame_ActionButton>();
		if(action != null && action.button.gameObject.activeInHierarchy)
		{
			Engine.Click(action.button);
		}
	}

	//the current weapon is empty: open the weapons menu and press the first slot whose weapon has ammo
	private void SwitchEmptyWeapon()
	{
		GUI_Ingame_WeaponSelectionButton menu = UnityEngine.Object.FindObjectOfType<GUI_Ingame_WeaponSelectionButton>();
		Player_WeaponController weapons = menu != null ? menu.weaponController : null;
		// No switch is started while one is in progress or while the weapon still has ammo.
		if(weapons == null || weapons.InSwitch || weapons.currentWeapon == null || weapons.currentWeapon.CurAmmo > 0)
		{
			return;
		}
		// FindIndex gives -1 when no weapon has ammo. The slot indexes both weapons.weapons and
		// slotBackgrounds, so the two must be in the same order.
		int slot = weapons.weapons.FindIndex(w => w.CurAmmo > 0);
		if(slot >= 0)
		{
			Engine.Click(menu.switchButton);
			Engine.Click(menu.slotBackgrounds[slot].GetComponent<UnityEngine.UI.Button>());
			print("weapon empty: weapons menu, slot " + slot + " chosen");
		}
	}

	private Transform NearestEnemy(Vector3 position)
	{
		Transform nearest = null;
		// Starting at reach means only things strictly closer than reach are taken.
		float best = reach;
		foreach(ITargetable<Collider> target in Level_Manager.targetables ?? new List<ITargetable<Collider>>())
		{
			Collider collider = target.GetCollider();
			if(target.GetIsTargetable() && collider != null && collider.gameObject.activeInHierarchy && !collider.CompareTag("Player") && Vector3.Distance(position, collider.transform.position) < best)
			{
				best = Vector3.Distance(position, collider.transform.position);
				nearest = collider.transform;
			}
		}
		//with no enemy in reach, what can be destroyed (generators, tanks, targets) is shot at
		foreach(IDestructible target in nearest == null && Level_Manager.destructibles != null ? Level_Manager.destructibles : new List<IDestructible>())
		{
			Collider collider = target.GetCollider();
			if(target.GetCurHealth() > 0 && collider != null && collider.gameObject.activeInHierarchy && Vector3.Distance(position, collider.bounds.center) < best)
			{
				best = Vector3.Distance(position, collider.bounds.center);
				nearest = collider.transform;
			}
		}
		// The level's target is used only when nothing else is in reach.
		return nearest == null && target != null && target.gameObject.activeInHierarchy && Vector3.Distance(position, target.position) < reach ? target : nearest;
	}

	private void Fire(bool down)
	{
		// Only changes are sent, so every OnPointerDown is followed by exactly one OnPointerUp.
		if(down != m_fireDown && GUI_Ingame_FireButton.Instance != null)
		{
			if(down) GUI_Ingame_FireButton.Instance.OnPointerDown();
			else GUI_Ingame_FireButton.Instance.OnPointerUp();
			m_fireDown = down;
		}
	}

	//finger 0 is the move stick on the left half of the screen
	private void Stick(List<Touch> touches, Vector2 direction, bool down)
	{
		Vector2 start = new Vector2(Screen.width * 0.25f, Screen.height * 0.3f);
		if(down)
		{
			// The first frame touches down at start. Later frames move to start plus direction
			// times 15% of the screen height: on a 1080-high screen, (0, 1) puts the finger 162
			// pixels above start.
			touches.Add(new Touch { fingerId = 0, position = start + (m_stickDown ? direction * Screen.height * 0.15f : Vector2.zero), phase = m_stickDown ? TouchPhase.Moved : TouchPhase.Began });
		}
		else if(m_stickDown)
		{
			touches.Add(new Touch { fingerId = 0, position = start, phase = TouchPhase.Ended });
		}
		m_stickDown = down;
	}

	//finger 1 drags the view on the right half of the screen, a few degrees a frame
	private void Look(List<Touch> touches, float yaw, bool down)
	{
		Vector2 start = new Vector2(Screen.width * 0.75f, Screen.height * 0.6f);
		// A drag continues only while the finger stays between 55% and 95% of the width. Past that
		// it is lifted, and the next frame places it again.
		if(down && m_lookDown && m_lookPos.x > Screen.width * 0.55f && m_lookPos.x < Screen.width * 0.95f)
		{
			// At most 8 degrees a frame, turned into pixels. With a width of 1920 and orbitSpeed
			// times touchSensitivity of 240, 8 degrees is 64 pixels.
			m_lookPos.x += Mathf.Clamp(yaw, -8f, 8f) * Screen.width / (TP_Camera.Instance.orbitSpeed * TP_Camera.Instance.touchSensitivity);
			touches.Add(new Touch { fingerId = 1, position = m_lookPos, phase = TouchPhase.Moved });
			return;
		}
		// A finger being lifted is not pressed again in the same frame; the new press comes on the
		// next frame.
		if(m_lookDown)
		{
			touches.Add(new Touch { fingerId = 1, position = m_lookPos, phase = TouchPhase.Ended });
			m_lookDown = false;
		}
		else if(down)
		{
			// The finger starts 10% of the width to the side opposite the turn. Starting at 65%
			// leaves room to drag right to 95%, and starting at 85% leaves room to drag left to
			// 55%.
			m_lookPos = start + new Vector2(yaw > 0f ? -Screen.width * 0.1f : Screen.width * 0.1f, 0f);
			touches.Add(new Touch { fingerId = 1, position = m_lookPos, phase = TouchPhase.Began });
			m_lookDown = true;
		}
	}
}
