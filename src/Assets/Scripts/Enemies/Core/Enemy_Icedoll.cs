/*
 * Drives an ice-cube shell around an enemy. Awake caches each child cube of iceCubeParent with its
 * local pose and Rigidbody, then hides the parent. EnableIcedoll shows the cubes as small
 * kinematic pieces that Update reveals and grows one by one. DestroyIcedoll turns them into
 * falling physics bodies, which Update blasts apart, shrinks and hides after a delay. Init
 * restores the cached poses so the shell can be reused.
 */
using UnityEngine;

public class Enemy_Icedoll : MonoBehaviour {
	public IceCube[] iceCubeChilds;
	public Transform iceCubeParent;
	public float explosionForce;
	
	private Vector3 m_parentRelativePos;
	private Quaternion m_parentRelativeRot;
	
	private int m_cubeChildCount;
	private int m_curChild;
	
	private float m_curChildTimer;
	private float m_scaleTimer;
	
	private bool m_scalingCubes;
	private bool m_destroyed;
	private float m_destroyedDelay;
	private bool m_forceAdded;
	
	private Transform m_transform;
	
	public bool Destroyed {
		get { return m_destroyed; }
	}
	
	private void Awake() {
		m_transform = transform;
		
		m_parentRelativePos = m_transform.localPosition;
		m_parentRelativeRot = m_transform.localRotation;
		
		// loop through childs of cube parent
		m_cubeChildCount = iceCubeParent.childCount;
		
		// The array is rebuilt from the hierarchy and replaces what the inspector assigned;
		// IceCube is a struct, so each element is written in place.
		iceCubeChilds = new IceCube[m_cubeChildCount];
		
		for(int i = 0; i < m_cubeChildCount; i++) {
			// store cube child transform
			Transform cube = iceCubeParent.GetChild(i);
			iceCubeChilds[i].transform = cube;
			iceCubeChilds[i].rigidbody = cube.rigidbody;
			
			// store position and rotation of cube child
			iceCubeChilds[i].localPosition = cube.localPosition;
			iceCubeChilds[i].localRotation = cube.localRotation;
		}
		
		iceCubeParent.gameObject.SetActive(false);
	}
	
	private void OnEnable() {
		
	}
	
	private void OnDisable() {
	
	}
	
	private void OnDestroy() {
	
	}
	
	private void Start() {
		
	}
	
	private void Update() {
		if(m_scalingCubes) {
			m_curChildTimer -= Time.deltaTime;
			m_scaleTimer -= Time.deltaTime;
			
			// One more cube is revealed every 0.01 s until all are counted, and only revealed
			// cubes are scaled below.
			if(m_curChild < m_cubeChildCount && m_curChildTimer < 0f) {
				
				m_curChild++;
				m_curChildTimer = 0.01f;
			}
			
			for(int i = 0; i < m_curChild; i++) {
				// Mathf.Lerp clamps its parameter to 0..1, so each scale stays between 0.1 and 1.
				float t = Mathf.Lerp(0.1f, 1f, (1f - (m_scaleTimer - i * 0.1f) / m_cubeChildCount * 0.1f));
				iceCubeChilds[i].transform.localScale = Vector3.one * t;
			}
			
			if(m_scaleTimer < 0f) {
				m_scalingCubes = false;
			}
		} else if(m_destroyed) {
			// add explosion force
			if(!m_forceAdded && m_destroyedDelay < 2f) {
				for(int i = 0; i < iceCubeChilds.Length; i++) {
					iceCubeChilds[i].rigidbody.AddExplosionForce(explosionForce * iceCubeChilds[i].rigidbody.mass, transform.position - transform.up, 100f);
				}
				
				m_forceAdded = true;
			}
			
			// scale cubes from 1 down to 0.1 within 2 seconds
			if(m_destroyedDelay < 0f) {
				m_scaleTimer -= Time.deltaTime;
			
				for(int i = 0; i < m_curChild; i++) {
					float t = Mathf.Lerp(0.1f, 1f, m_scaleTimer / 2f);
					iceCubeChilds[i].transform.localScale = Vector3.one * t;
				}
				
				if(m_scaleTimer < 0f) {
					iceCubeParent.gameObject.SetActive(false);
					m_destroyed = false;
				}
			}
			
			m_destroyedDelay -= Time.deltaTime;
		}
	}
	
	public void Init() {
		m_transform.localPosition = m_parentRelativePos;
		m_transform.localRotation = m_parentRelativeRot;
		
		for(int i = 0; i < m_cubeChildCount; i++) {
			iceCubeChilds[i].transform.localPosition = iceCubeChilds[i].localPosition;
			iceCubeChilds[i].transform.localRotation = iceCubeChilds[i].localRotation;
		}
		
		m_forceAdded = false;
		
		m_destroyed = false;
		m_scalingCubes = false;
		iceCubeParent.gameObject.SetActive(false);
	}
	
	public void EnableIcedoll() {
		for(int i = 0; i < m_cubeChildCount; i++) {
			iceCubeChilds[i].transform.localScale = Vector3.one * 0.1f;
			iceCubeChilds[i].rigidbody.isKinematic = true;
			iceCubeChilds[i].rigidbody.useGravity = false;
		}
		
		m_destroyed = false;
		
		m_curChild = 0;
		m_curChildTimer = 0.01f;
		// Growth lasts 0.1 s per cube; for example, 20 cubes grow for 2 s.
		m_scaleTimer = m_cubeChildCount * 0.1f;
		m_scalingCubes = true;
		
		iceCubeParent.gameObject.SetActive(true);
	}
	
	public void DestroyIcedoll() {
		for(int i = 0; i < m_cubeChildCount; i++) {
			if(iceCubeChilds[i].rigidbody != null) {
				iceCubeChilds[i].rigidbody.isKinematic = false;
				iceCubeChilds[i].rigidbody.useGravity = true;
			}
		}
		
		m_forceAdded = false;
		
		m_scalingCubes = false;
		m_destroyed = true;
		m_destroyedDelay = 2f;
		m_scaleTimer = 2f;
	}
	
	public struct IceCube {
		public Transform transform;
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Rigidbody rigidbody;
	};
}
