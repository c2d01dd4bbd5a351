/*
 * While enabled, redraws a jittered line from this object to the target point every frame;
 * EnableParticles and DisableParticles switch the line and the child particle systems together,
 * and SetTarget moves the far end.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class FX_LightningBolt : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public int zigs = 12;
	public float arcAmount = 0.3f;

	//MEMBER FIELDS -----------------------
	private Transform m_transform;
	private LineRenderer m_lineRenderer;
	private ParticleSystem[] m_particles;
	private Vector3 m_target;
	private bool m_isEnabled;

	//MONODEVELOP METHODS ---------------------
	void Awake()
	{
		m_transform = transform;
		m_lineRenderer = GetComponent<LineRenderer>();
		m_lineRenderer.SetVertexCount(zigs);
		m_particles = GetComponentsInChildren<ParticleSystem>();
	}

	void LateUpdate()
	{
		if(!m_isEnabled)
		{
			return;
		}

		//a jagged line from the bolt to its target, new every frame
		for(int i = 0; i < zigs; i++)
		{
			// Points are spread evenly along the line: with zigs 12, point i sits at i/11 of the
			// way; the first and last are left unjittered so the bolt starts and ends exactly at
			// its two ends.
			Vector3 pos = Vector3.Lerp(m_transform.position, m_target, (float)i / (zigs - 1));
			if(i > 0 && i < zigs - 1)
			{
				pos += Random.insideUnitSphere * arcAmount;
			}
			m_lineRenderer.SetPosition(i, pos);
		}
	}

//METHODS ---------------------------------
	public void SetTarget(Vector3 target)
	{
		m_target = target;
	}

	public void EnableParticles()
	{
		m_isEnabled = true;
		m_lineRenderer.enabled = true;

		for(int i = 0; i < m_particles.Length; i++)
		{
			m_particles[i].Play();
		}
	}

	public void DisableParticles()
	{
		m_isEnabled = false;
		m_lineRenderer.enabled = false;

		for(int i = 0; i < m_particles.Length; i++)
		{
			m_particles[i].Stop();
		}
	}
}
