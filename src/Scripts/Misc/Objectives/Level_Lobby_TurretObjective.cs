/*
 * Runs the lobby turret fight as a level objective. SetActive closes the elevator door, subscribes
 * to each generator's onKilled event and starts the turret cutscene. After each kill, the
 * objective counts the generators whose GeneratorEnabled is false. Once every generator is down,
 * it completes, which despawns the turret, hides the box and opens the door, and then the level
 * moves to its next objective.
 */
using System.Collections;
using UnityEngine;

public class Level_Lobby_TurretObjective : Level_Objective {

	public Enemy_Boss_Turret_Controller turretController;
	public Level_Lobby_TurretCutscene turretCutscene;

	public Animator elevatorDoorAnimator;

	void Awake(){
	
	}

	void OnEnable(){
	
	}

	void OnDisable(){
	
	}

	void OnDestroy(){
	
	}

	void Start () {
		// Keeps the door closed at load unless the objective is already active or complete.
		if(!m_active && !m_complete){
			elevatorDoorAnimator.SetBool("open", false);
		}
	}

	public override void SetActive(){
		base.SetActive();
		m_active = true;
		m_complete = false;

		for (int i = 0; i < turretController.generators.Length; i++) {
			// Each call to SetActive adds one more subscription per generator.
			turretController.generators[i].onKilled += HandleGeneratorKilled;
		}

		elevatorDoorAnimator.SetBool("open", false);
		turretCutscene.PlayCutscene();
	}

	public override void SetComplete(){
		base.SetComplete();
		m_active = false;
		m_complete = true;

		turretController.Despawn();
		turretCutscene.boxParent.SetActive(false);

		elevatorDoorAnimator.SetBool("open", true);

	}

	private void HandleGeneratorKilled(Enemy_Boss_Turret_Generator generator){
		int killedGenerators = 0;
		
		for (int i = 0; i < turretController.generators.Length; i++) {
			if(!turretController.generators[i].GeneratorEnabled){
				killedGenerators ++;
			}
		}
		
		// If generators is empty, the count 0 already meets this test on any kill.
		if(killedGenerators >= turretController.generators.Length){
			
			// Unsubscribes on the next frame instead of inside this handler.
			StartCoroutine(RemoveGeneratorListeners());
			
			SetComplete();
			Level_Manager.Instance.SetNextObjective();
		}
	}

    IEnumerator RemoveGeneratorListeners()
    {
        yield return null;
        for (int i = 0; i < turretController.generators.Length; i++)
        {
            turretController.generators[i].onKilled -= HandleGeneratorKilled;
        }
    }
}
