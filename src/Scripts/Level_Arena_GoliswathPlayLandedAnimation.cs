/*
 * PlayLandedAnimation cross-fades the given Animation component to landedClip by name and starts
 * the landing particles and sound; Start stops the particles first.
 */
using UnityEngine;
using MarchingBytes;

public class Level_Arena_GoliswathPlayLandedAnimation : MonoBehaviour
{
	#region Events
	#endregion

	#region Delegates
	#endregion

	#region Constants
	#endregion

	#region Variables

	public Animation fakeBossAnimator;
	public AnimationClip landedClip;
	public ParticleSystem landedParticles;
	public AudioSource landedAudio;

	#endregion
	
	#region Properties

	#endregion
	
	#region Methods
	
	#region Unity Methods
	
	void Awake()
	{
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void OnDestroy()
	{
	}
	
	void Start()
	{
		landedParticles.Stop();
	}
	
	#endregion

	public void PlayLandedAnimation()
	{
		fakeBossAnimator.CrossFade(landedClip.name);
		landedParticles.Play();
		landedAudio.Play();
	}
	#region Helper Methods
	#endregion
	#endregion
}
