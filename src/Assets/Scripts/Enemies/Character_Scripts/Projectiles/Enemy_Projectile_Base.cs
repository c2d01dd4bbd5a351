/*
 * Pooled projectile that is switched on by FireProjectile and off by DestroyProjectile. Subclasses
 * add movement and hit checks and call these base methods to toggle activity. Weapons set owner in
 * code, so it is hidden from the inspector.
 */
using UnityEngine;

public class Enemy_Projectile_Base : MonoBehaviour 
{
	[HideInInspector] public Enemy_Weapon_Base owner;
	public LayerMask collisionLayers;
	public float speed = 20f;
	public int damage = 10;

	protected virtual void Awake()
	{
	}
	
	protected virtual void OnEnable()
	{
	}
	
	protected virtual void OnDisable()
	{
	}
	
	protected virtual void OnDestroy()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	public virtual void FireProjectile(Vector3 muzzlePosition, Vector3 muzzleDirection, Quaternion rotation)
	{
		this.gameObject.SetActive (true);
	}

	public virtual void DestroyProjectile()
	{
		this.gameObject.SetActive (false);
	}
}
