/*
 * Animator state for a flying roach at rest. On entry it switches the agent to flying speed,
 * enables it, sets layer 18 and bobs the agent's baseOffset between 1 and 1.2. Only the owning
 * client fires Move. Leaving the state cancels the bob.
 */
using UnityEngine;
using static LeanTween;

public class CockroachFlyingStateIdle : StateMachineBehaviour {

	EnemyAI enemy;
	bool mine;
	int heightTweenId;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		enemy = animator.transform.GetComponentInParent<EnemyAI>();
		mine = enemy.photonView.IsMine;

		if (!enemy)
			return;

        enemy.Agent.speed = enemy.alienFlyingSpeed;
		enemy.Agent.enabled = true;
		enemy.gameObject.layer = 18;
		// The ping-pong tween runs 0.2 s each way and cancels itself once the enemy is destroyed.
		heightTweenId = value(1f, 1.2f, 0.2f).setLoopPingPong().setEaseInOutQuad().setOnUpdate((value) => {
            if (!enemy)
            {
                cancel(heightTweenId);
                return;
            }
            enemy.Agent.baseOffset = value;	
		}).id;
		
        if (!mine)
            return;

		animator.SetTrigger("Move");
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

    }

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		cancel(heightTweenId);
    }

}
