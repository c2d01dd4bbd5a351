/*
 * Runs the boss fight objective. SetActive plays the arrival cutscene, and Update keeps this
 * object's position on the flying boss each frame. SetComplete swaps the flying boss for the run
 * controller at the same position and rotation.
 */
using UnityEngine;

public class Level_Factory_DefeatBossObjective : Level_Objective
{
    public Enemy_Boss_FlyingBigBoss_Controller bossController;
    public Level_Factory_BossArriveCutscene arriveCutscene;
    public Enemy_Boss_FlyingBigBoss_RunController runController;

    private Transform m_transform;

#region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
        m_transform = transform;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Start()
    {
        base.Start();

        // Keeps the boss hidden until the objective starts; the arrival cutscene's fade-out spawns
        // it.
        if (!m_active)
        {
            bossController.Despawn();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (m_active && !m_complete)
        {
            m_transform.position = bossController.transform.position;
        }
    }

#endregion

#region Objective Methods

    public override void SetActive()
    {
        base.SetActive();

        m_active = true;
        m_complete = false;
        arriveCutscene.PlayCutscene();
    }

    public override void SetComplete()
    {
        base.SetComplete();

        // The swap happens only if the objective was active, so completing it while inactive
        // leaves both bosses as they are.
        if (m_active)
        {
            runController.Spawn(bossController.transform.position, bossController.transform.rotation);
            bossController.Despawn();
        }

        m_active = false;
        m_complete = true;
    }

#endregion
}
