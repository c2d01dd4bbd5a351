// The Arena level's scenes, built in code from its own scripts as its scene files would hold them.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	public static Action[] ArenaScenes()
	{
		return new Action[] { () => StartLevel() };
	}

	// the extra input that this level's scripts read, beside the scripted player's touches
	public static void ArenaInput(ScriptedPlayer player)
	{
		ChopperInput(player);
	}

	// ---- parts the Arena and Skytek scenes share ----

	// a legacy Animation with clips of one length
	public static Animation ArenaAnim(GameObject go, float length, params string[] clips)
	{
		Animation animation = go.AddComponent<Animation>();
		foreach(string name in clips)
		{
			animation.AddClip(Clip(name, length), name);
		}
		return animation;
	}

	public static ParticleSystem ArenaFx(string name, Transform parent)
	{
		return Obj(name, parent).AddComponent<ParticleSystem>();
	}

	// a cutscene camera (with its listener and fade plane), optionally with the camera clips that move it
	public static Level_CutsceneCamera ArenaCam(string name, Transform canvas, Vector3 position, float clipLength = 1f, params string[] clips)
	{
		GameObject go = Obj(name, null, position);
		go.AddComponent<Camera>();
		go.AddComponent<AudioListener>();
		if(clips.Length > 0)
		{
			ArenaAnim(go, clipLength, clips);
		}
		Level_CutsceneCamera cam = go.AddComponent<Level_CutsceneCamera>();
		cam.fadePlane = Image(name + "Fade", canvas);
		return cam;
	}

	// a chopper's minigun under parent, aiming through the chopper camera
	public static T ArenaMinigun<T>(Transform parent, Camera camera, Hud hud) where T : Chopper_Minigun
	{
		GameObject go = Obj("Minigun", parent);
		go.transform.localPosition = new Vector3(0.6f, -0.6f, 1.5f);
		Audio(go);
		T minigun = go.AddComponent<T>();
		minigun.chopperCamera = camera;
		minigun.fadePlane = Image("MinigunFade", hud.manager.transform);
		minigun.crosshair = hud.crosshair;
		minigun.enemyHealthBar = hud.enemyHealthBar;
		minigun.visibilityLayers = ~(1 << playerLayer | 1 << 2);
		minigun.hitLayers = ~(1 << playerLayer | 1 << 2);
		minigun.muzzle = Obj("Muzzle", go.transform).transform;
		minigun.muzzleFlashStatic = Obj("MuzzleFlashStatic", minigun.muzzle).transform;
		minigun.muzzleFlashStatic.gameObject.AddComponent<MeshRenderer>();
		minigun.muzzleFlashRotate = Obj("MuzzleFlashRotate", minigun.muzzle).transform;
		minigun.muzzleFlashRotate.gameObject.AddComponent<MeshRenderer>();
		minigun.barrels = Obj("Barrels", go.transform).transform;
		minigun.barrelRenderer = minigun.barrels.gameObject.AddComponent<MeshRenderer>();
		minigun.overheatParticles = ArenaFx("OverheatParticles", go.transform);
		minigun.overheatColor = Color.red;
		minigun.hitParticles = new Chopper_Minigun.HitParticles[0];
		minigun.mainClip = new AudioClip { name = "minigunLoop", length = 1f };
		minigun.endClip = new AudioClip { name = "minigunEnd", length = 0.5f };
		minigun.overheatClip = new AudioClip { name = "minigunOverheat", length = 0.5f };
		return minigun;
	}

	// The chopper's minigun as a player's fingers work it: a finger drags the chopper camera onto the nearest target in
	// view and the fire button is held while it is on it. Only in the Chopper state (the minigun and Chopper_Camera read it).
	static bool s_chopperFinger, s_chopperFire;
	static Vector2 s_chopperFingerPos;
	static System.Collections.Generic.Dictionary<string, string> s_reported = new System.Collections.Generic.Dictionary<string, string>();

	// prints what changed in a level object that the scripted player does not follow itself
	public static void Report(ScriptedPlayer player, string what, object value)
	{
		string text = value.ToString();
		string old;
		if(!s_reported.TryGetValue(what, out old) || old != text)
		{
			s_reported[what] = text;
			player.print(what + ": " + text);
		}
	}

	public static void ChopperInput(ScriptedPlayer player)
	{
		Level_Manager manager = Level_Manager.Instance;
		if(manager != null && manager.CurObjective != null && manager.CurObjective.Complete)
		{
			Report(player, "objective complete", manager.CurObjective.objectiveText);
		}
		Chopper_Camera view = null;
		foreach(Chopper_Camera c in UnityEngine.Object.FindObjectsOfType<Chopper_Camera>())
		{
			view = c.enabled ? c : view;
		}
		Collider target = view != null && manager != null && manager.gameState == Level_Manager.GameState.Chopper ? ChopperTarget(view.transform.position) : null;
		if(target == null)
		{
			s_chopperFinger = false;
			if(s_chopperFire && GUI_Ingame_FireButton.Instance != null)
			{
				GUI_Ingame_FireButton.Instance.OnPointerUp();
			}
			s_chopperFire = false;
			return;
		}
		Vector3 f = view.transform.forward, d = (target.bounds.center - view.transform.position).normalized;
		float yaw = Mathf.DeltaAngle(Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg);
		float pitch = (Mathf.Asin(-d.y) - Mathf.Asin(-f.y)) * Mathf.Rad2Deg;
		System.Collections.Generic.List<Touch> touches = new System.Collections.Generic.List<Touch>(Input.touches);
		Vector2 move = new Vector2(Mathf.Clamp(yaw, -5f, 5f) * Screen.width, -Mathf.Clamp(pitch, -5f, 5f) * Screen.height) / view.lookSpeed;
		if(!s_chopperFinger || s_chopperFingerPos.x + move.x < 0f || s_chopperFingerPos.x + move.x > Screen.width * 0.7f
			|| s_chopperFingerPos.y + move.y < Screen.height * 0.45f || s_chopperFingerPos.y + move.y > Screen.height)
		{
			s_chopperFingerPos = new Vector2(Screen.width * 0.35f, Screen.height * 0.7f);
			touches.Add(new Touch { fingerId = 5, position = s_chopperFingerPos, phase = s_chopperFinger ? TouchPhase.Ended : TouchPhase.Began });
			s_chopperFinger = !s_chopperFinger;
		}
		else
		{
			s_chopperFingerPos += move;
			touches.Add(new Touch { fingerId = 5, position = s_chopperFingerPos, phase = TouchPhase.Moved });
		}
		Input.SetTouches(touches.ToArray());
		bool fire = Vector3.Angle(f, d) < 3f;
		if(fire != s_chopperFire)
		{
			player.print(fire ? "minigun fires at " + target.name : "minigun stops");
			if(fire) GUI_Ingame_FireButton.Instance.OnPointerDown();
			else GUI_Ingame_FireButton.Instance.OnPointerUp();
			s_chopperFire = fire;
		}
	}

	// the nearest live enemy (or the Arena's engine) that the chopper can shoot at
	static Collider ChopperTarget(Vector3 from)
	{
		Collider nearest = null;
		float best = 150f;
		foreach(ITargetable<Collider> target in Level_Manager.targetables ?? new System.Collections.Generic.List<ITargetable<Collider>>())
		{
			Collider collider = target.GetCollider();
			if(target.GetIsTargetable() && collider != null && collider.gameObject.activeInHierarchy && Vector3.Distance(from, collider.bounds.center) < best)
			{
				best = Vector3.Distance(from, collider.bounds.center);
				nearest = collider;
			}
		}
		return nearest;
	}
}
