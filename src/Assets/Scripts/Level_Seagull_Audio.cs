/*
 * Plays a random clip from flyClips on flyAudio every 0.5 to maxAudioRandom seconds, but only when
 * clips are assigned and the source is enabled.
 */
using UnityEngine;

public class Level_Seagull_Audio : MonoBehaviour {

	public AudioSource flyAudio;
	public AudioClip[] flyClips;
	public float maxAudioRandom = 2f;
	protected bool m_audioEnabled;

	void Start() {
		if(flyClips != null && flyClips.Length > 0) {
			m_audioEnabled = true;
		}
	}

	void Update() {
		if(m_audioEnabled && !IsInvoking("PlayAudio")) {
			Invoke("PlayAudio", Random.Range(0.5f, maxAudioRandom));
		}
	}

	void PlayAudio() {
		if(flyAudio.enabled) {
			flyAudio.clip = flyClips[Random.Range(0, flyClips.Length)];
			flyAudio.Play();
		}
	}
}
