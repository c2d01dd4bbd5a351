/*
 * Plays random footstep sounds while the player's CharacterController is grounded and moving
 * faster than 0.3. The gap between steps shrinks as horizontal move speed approaches the motor's
 * forward speed.
 */
using UnityEngine;

[RequireComponent(typeof(TP_Controller))]
public class Audio_FootstepPlayer : MonoBehaviour 
{
	public float 					minAudioDelay	= 0.2f;
	public float 					maxAudioDelay	= 0.5f;
	
	public AudioSource 				footstepAudio;
	public AudioClip[] 				footstepClips;
	
	private TP_Controller 			m_playerController;
	
	private float 					m_curAudioDelay;
	
	#region Default Unity Functions		
	// ------------- Default Unity Functions ------------- //
	
	private void Awake()
	{
		m_playerController 		= GetComponent<TP_Controller>();
		m_curAudioDelay			= 0.0f;
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	private void OnDestroy()
	{
	}

	// Use this for initialization
	private void Start () 
	{	
	}
	
	// Update is called once per frame
	private void Update () 	
	{
		if(m_playerController.controller.isGrounded && m_playerController.controller.velocity.magnitude > 0.3f)
		{
			if(m_curAudioDelay <= 0.0f)
			{
				footstepAudio.clip 		= footstepClips[Random.Range(0, footstepClips.Length)];
				footstepAudio.Play();
				
				Vector3 horzSpeed 		= m_playerController.motorScript.MoveVector;
				horzSpeed.y 			= 0.0f;
				
				// Lerp clamps the ratio to 0–1. With delays of 0.5 and 0.2, moving at half of
				// forwardSpeed gives 0.35 s between steps, and full speed gives 0.2 s.
				m_curAudioDelay 		= Mathf.Lerp(maxAudioDelay, minAudioDelay, horzSpeed.magnitude / m_playerController.motorScript.forwardSpeed);
			}
			
			m_curAudioDelay 		-= Time.deltaTime;
		}
		else
		{
			// A zero delay means the first step after landing or starting to move plays at once.
			m_curAudioDelay 		= 0.0f;
		}
	}
	
	#endregion

}
