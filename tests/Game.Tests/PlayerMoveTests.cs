using UnityEngine;
using Xunit;

public class PlayerMoveTests : GameTest
{
	[Fact]
	public void MoveTouchesWalkThePlayerRelativeToTheCameraAndADragOrbitsIt()
	{
		LevelScene level = LoadLevel();
		Engine.Run(0.3f);
		// The player's body and camera are reread after each step, so these transforms follow
		// them.
		Transform player = level.player.root.transform;
		Transform camera = level.player.camera.transform;
		Animation clips = level.player.animator.playerMeshTransform.animation;
		Vector3 start = player.position;

		//the stick on the left half pushed up: he runs forward with the camera behind him
		Input.SetTouches(Finger(0, 300f, 200f, TouchPhase.Began));
		Engine.Step();
		Input.SetTouches(Finger(0, 300f, 400f, TouchPhase.Moved));
		Engine.Run(1f);

		Assert.Equal(TP_Animator.Direction.Forward, level.player.animator.MoveDirection);
		Assert.True(clips.IsPlaying("runForward"));
		// Over about 1 s of running he covers 5.5 to 6.1 on z, so roughly 6 units per second.
		Assert.InRange(player.position.z - start.z, 5.5f, 6.1f);
		Assert.Equal(start.x, player.position.x, 3);
		// With yaw 0 the camera sits 1.8 up and 4 behind the player.
		Assert.True(Vector3.Distance(player.position + new Vector3(0f, 1.8f, -4f), camera.position) < 0.01f);

		//let go, then drag half the screen width on the right half: the camera orbits 90 degrees
		Input.SetTouches(Finger(0, 300f, 400f, TouchPhase.Ended));
		Engine.Step();
		Input.SetTouches(Finger(1, 640f, 360f, TouchPhase.Began));
		Engine.Step();
		// A 640-pixel drag from the middle to the right edge turns the camera 90 degrees.
		Input.SetTouches(Finger(1, 1280f, 360f, TouchPhase.Moved));
		Engine.Step();
		Input.SetTouches(Finger(1, 1280f, 360f, TouchPhase.Ended));
		Engine.Step();
		Assert.Equal(90f, camera.eulerAngles.y, 2);
		Assert.Equal(TP_Animator.Direction.Stationary, level.player.animator.MoveDirection);
		Assert.True(clips.IsPlaying("idle"));

		//the stick pushed left now strafes to the camera's left: world +z, facing +x
		Vector3 before = player.position;
		Input.SetTouches(Finger(2, 300f, 200f, TouchPhase.Began));
		Engine.Step();
		Input.SetTouches(Finger(2, 100f, 200f, TouchPhase.Moved));
		Engine.Run(0.5f);

		Assert.Equal(TP_Animator.Direction.Left, level.player.animator.MoveDirection);
		Assert.True(clips.IsPlaying("strafeLeft"));
		Assert.Equal(90f, player.eulerAngles.y, 2);
		// Half a second of strafing covers 2.3 to 2.6, which is 4.6 to 5.2 per second, slower than
		// running forward.
		Assert.InRange(player.position.z - before.z, 2.3f, 2.6f);
		// With the camera turned 90 degrees, strafing left moves him along z only, so x stays put.
		Assert.Equal(before.x, player.position.x, 3);
		Assert.Empty(Engine.exceptions);
	}
}
