/*
 * Links a level objective to the chopper sequence: activating it puts the scene controller into
 * the chopper scene, and completing it takes the controller out. Each override calls the base
 * first and then sets m_active and m_complete itself.
 */
using UnityEngine;

public class Level_Observatory_ChopperObjective : Level_Objective {

	public Level_Observatory_ChopperSceneController chopperSceneController;

    protected override void Awake () {
        base.Awake();
    }

    protected override void OnEnable () {
	    base.OnEnable();
    }

    protected override void OnDisable () {
	    base.OnDisable();
    }
    
    protected override void OnDestroy () {
	    base.OnDestroy();
    }

    protected override void Start () {
        base.Start();
    }

    protected override void Update () {
        base.Update();
    }

    public override void SetActive() {
	    base.SetActive();
	    m_active = true;
	    m_complete = false;

	    chopperSceneController.SetInChopperScene(true);
    }

    public override void SetComplete() {
	    base.SetComplete();

	    chopperSceneController.SetInChopperScene(false);
	    m_active = false;
	    m_complete = true;
    }
}
