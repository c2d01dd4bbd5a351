/*
 * Orbits the parachute around the fall controller's pivot about world up at rotationSpeed degrees
 * per second. It reverses direction after 3 s and then after a random 1–5 s each time. When a
 * Player-tagged collider enters its trigger, it tells the fall controller the parachute was caught
 * and deactivates itself.
 */
using UnityEngine;

public class Level_Skytek_Parachute : MonoBehaviour
{
    #region Public Fields
    public Level_Skytek_PlayerFallController fallController;

    public float rotationSpeed;
    #endregion

    #region Private Fields
    private float m_rotDir;
    private float m_changeRotDirTimer = 3.0f;
    #endregion

    #region Unity Methods
    private void Awake()
    {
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
	private void Start()
    {
        m_rotDir = 1.0f;
	}
	
	// Update is called once per frame
	private void Update ()
    {
		if(m_changeRotDirTimer <= 0.0f)
        {
            m_rotDir *= -1.0f;
            // Random.Range with floats can return any value from 1 to 5, including both ends.
            m_changeRotDirTimer = Random.Range(1.0f, 5.0f);
        }
        m_changeRotDirTimer -= Time.deltaTime;

        transform.RotateAround(fallController.pivotPoint.position, Vector3.up, m_rotDir * rotationSpeed * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            fallController.OnCatchParachute();
            gameObject.SetActive(false);
        }
    }
    #endregion
}
