/*
 * Base for level objectives. It holds active and complete flags, which outside code can only read,
 * and its virtual Unity hooks and SetActive and SetComplete do nothing here. Subclasses override
 * them to set the flags and react.
 */
using UnityEngine;

public abstract class Level_Objective : MonoBehaviour 
{
	public int ID;
    public string objectiveText;
    public bool saveOnCompleted = false;
    public Player_Spawner playerSpawner = null;

	/// <summary>
	/// These flags are written only by subclass overrides of SetActive and SetComplete.
	/// </summary>
	protected bool m_active = false;
	protected bool m_complete = false;

	public bool Active
	{
		get { return m_active; }
	}

	public bool Complete
	{
		get { return m_complete; }
	}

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

	public virtual void SetComplete()
	{
	}

	public virtual void SetActive()
	{
	}
}
