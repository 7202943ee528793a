/*
 * Brings a flying cockroach out of stun. It returns the enemy to layer 18, the layer the flying
 * states use, and tweens the agent's base offset from its current value back to 1.0 over 0.5
 * seconds, the bottom of the flying move bob.
 */
using UnityEngine;

public class CockroachFlyingStateUnstun : StateMachineBehaviour
{
    // Fields and Properties
    private EnemyAI enemy;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.transform.GetComponentInParent<EnemyAI>();

        if (!enemy)
            return;

        enemy.gameObject.layer = 18;
        LeanTween.value(enemy.Agent.baseOffset, 1.0f, 0.5f).setOnUpdate((value) => enemy.Agent.baseOffset = value);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }
}
