/*
 * Starts flight on every client. It sets the agent to flying speed, enables it and moves the enemy
 * to layer 18, the layer the flying states use. It then tweens the base offset from 0.1 up to 1.2
 * over 0.7 seconds, the top of the flying move bob.
 */
using UnityEngine;

public class CockroachStateStartFlying : StateMachineBehaviour
{
    // Fields and Properties
    private EnemyAI enemy;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.transform.GetComponentInParent<EnemyAI>();

        enemy.Agent.speed = enemy.alienFlyingSpeed;
        enemy.Agent.enabled = true;
        enemy.gameObject.layer = 18;

        LeanTween.value(0.1f, 1.2f, 0.7f).setOnUpdate((float value) =>
        {
            if (enemy && enemy.Agent)
                enemy.Agent.baseOffset = value;
        });
    }
}
