/*
 * Starts the boss chase part of the factory level. Activation enables the end cutscene and plays
 * the boss run cutscene. It also swaps the flying boss for its run version if that is not spawned
 * yet, and lowers the platforms. Until then, Start hides the run boss and disables the end
 * cutscene so its trigger ignores the player.
 */
using UnityEngine;

public class Level_Factory_FollowBossObjective : Level_Objective 
{
    public Enemy_Boss_FlyingBigBoss_Controller bossController;
    public Enemy_Boss_FlyingBigBoss_RunController runController;
    public Level_Factory_MovingPlatform platformController;
    public Level_Factory_EndCutscene endCutscene;
    public Level_Factory_BossRunCutscene bossRunCutscene;

    // Unity callbacks
    protected override void Awake()
    {
    }

    protected override void OnEnable()
    {
    }

    protected override void OnDisable()
    {
    }

    protected override void OnDestroy()
    {
    }

    protected override void Start()
    {
        if (!m_active)
        {
            runController.gameObject.SetActive(false);
            endCutscene.enabled = false;
        }
    }

    protected override void Update()
    {
        if (m_active && runController.Landed)
        {
            // Once the run boss has landed, this objective's transform follows it every frame.
            transform.position = runController.transform.position;    
        }    
    }

    public override void SetActive()
    {
        base.SetActive();    
        
        endCutscene.enabled = true;
        bossRunCutscene.PlayCutscene();
        
        if (!runController.Spawned)
        {
            runController.Spawn(transform.position, transform.rotation);
            bossController.Despawn();
        }

        bossController.gameObject.SetActive(false);

        if (!platformController.PlatformDown)
        {
            platformController.MovePlatformsDown();
        }

        // These are set after base.SetActive, so they stand whatever it set.
        m_active = true;
        m_complete = false;
    }

    public override void SetComplete()
    {
        base.SetComplete();

        m_active = false;
        m_complete = true;
    }   
}
