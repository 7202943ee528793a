/*
 * Plays the flying cockroach's stun. It moves the enemy to layer 16 and raises the agent's base
 * offset from 1.0 to 2.0 over 0.7 seconds, then chains a second 0.7-second tween down to 0.1. The
 * cockroach pops upward before it drops close to the ground.
 */
using UnityEngine;

public class CockroachFlyingStateStun : StateMachineBehaviour
{
    // Fields and Properties
    private EnemyAI enemy;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.transform.GetComponentInParent<EnemyAI>();

        if (!enemy)
            return;

        enemy.gameObject.layer = 16;
        LeanTween.value(1.0f, 2.0f, 0.7f).setOnUpdate((value) =>
        {
            if (enemy?.Agent)
                enemy.Agent.baseOffset = value;
        }).setOnComplete(() =>
        {
            LeanTween.value(2.0f, 0.1f, 0.7f).setOnUpdate((value) =>
            {
                if (enemy?.Agent)
                    enemy.Agent.baseOffset = value;
            });
        });
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }
}
