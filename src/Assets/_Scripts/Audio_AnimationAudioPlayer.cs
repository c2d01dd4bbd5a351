/*
 * Plays chosen audio clips at set moments of an Animation's default clip. Start adds one animation
 * event per time point to that clip. When the animation reaches a point, its event calls AnimEvent
 * with the point's index, which loads that clip into audioSource and plays it.
 */
using UnityEngine;

public class Audio_AnimationAudioPlayer : MonoBehaviour 
{
	[System.Serializable]
	public class AnimationTimePoint
	{
		public AudioClip 					clip;
		public float 						time;
	}

	public AudioSource 						audioSource;

	public AnimationTimePoint[] 			timePoints;
	private Animation 						m_animator;


	#region Default Unity Functions		
	// ------------- Default Unity Functions ------------- //
	
	private void Awake()
	{
		m_animator = GetComponent<Animation>();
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
		for(int i = 0; i < timePoints.Length; ++i)
		{
			AnimationEvent animationEvent 		= new AnimationEvent();
			animationEvent.functionName 		= "AnimEvent";
			animationEvent.messageOptions		= SendMessageOptions.DontRequireReceiver;
			animationEvent.intParameter 		= i;
			animationEvent.time 				= timePoints[i].time;
			// intParameter carries the array index, so AnimEvent knows which point fired.
			m_animator.clip.AddEvent(animationEvent);
		}
	}
	
	#endregion

	private void AnimEvent(int timePointID)
	{
		audioSource.clip 		= timePoints[timePointID].clip;
		audioSource.Play();
	}
}
