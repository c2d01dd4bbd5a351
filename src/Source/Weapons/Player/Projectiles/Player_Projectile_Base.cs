/*
 * Base for pooled player projectiles: firing activates the object and destroying deactivates it,
 * so instances can be reused instead of created and destroyed. The lifecycle methods are empty
 * virtual hooks that subclasses override and call through to.
 */
using UnityEngine;
using System;

public class Player_Projectile_Base : MonoBehaviour {
	#region Declarations
	#region Public
	#region Serializable
	/// <summary>
	/// Links a physic material to the particle systems that subclasses play at impacts on colliders
	/// using it.
	/// </summary>
	[Serializable]
	public class HitParticles {
		public PhysicMaterial material;
		public ParticleSystem[] particles;
	}
	#endregion
	/// <summary>
	/// Layers that subclasses test against for impacts.
	/// </summary>
	public LayerMask collisionLayers;
	public float speed = 20f;
	public int damage = 10;
	#endregion
	#endregion

	#region Initialization

	protected virtual void Awake() {
	}

	protected virtual void OnEnable() {
	}

	protected virtual void OnDisable() {
	}

	protected virtual void OnDestroy() {
	}

	protected virtual void Start() {
	}
	#endregion

	#region Update cycle
	protected virtual void Update() {
	}
	#endregion

	public virtual void FireProjectile(Vector3 muzzlePosition, Vector3 muzzleDirection, Quaternion rotation) {
		gameObject.SetActive(true);
	}

	public virtual void DestroyProjectile() {
		gameObject.SetActive(false);
	}
}
