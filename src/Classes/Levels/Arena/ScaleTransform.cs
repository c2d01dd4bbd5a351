using UnityEngine;

public class ScaleTransform : MonoBehaviour
{
	//MEMBER FIELDS -----------------------
	private float m_from;
	private float m_to;
	private float m_time;
	private float m_timer;
	private bool m_disableOnComplete;
	private bool m_isScaling;

	//MONODEVELOP METHODS ---------------------
	void OnDisable()
	{
		m_isScaling = false;
	}

	void Update()
	{
		if(!m_isScaling)
		{
			return;
		}

		m_timer += Time.deltaTime;
		transform.localScale = Vector3.one * Mathf.Lerp(m_from, m_to, m_timer / m_time);

		if(m_timer >= m_time)
		{
			m_isScaling = false;
			if(m_disableOnComplete)
			{
				gameObject.SetActive(false);
			}
		}
	}

//METHODS ---------------------------------
	//scales uniformly from one size to another over time, and deactivates the object at the end if asked
	public void StartScale(float from, float to, float time, bool disableOnComplete)
	{
		m_from = from;
		m_to = to;
		m_time = time;
		m_timer = 0.0f;
		m_disableOnComplete = disableOnComplete;
		m_isScaling = true;

		transform.localScale = Vector3.one * from;
	}
}
