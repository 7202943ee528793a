/*
 * On entering stun, calls AddPhysics on the cockroach's GrabObjectEnemy component when one exists;
 * otherwise, or when no Cockroach is found, the state does nothing.
 */
using UnityEngine;

public class CockroachStateStun : StateMachineBehaviour
{
    // Fields and Properties
    private Cockroach enemy;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.GetComponentInParent<Cockroach>();

        if (enemy && enemy.GetComponent<GrabObjectEnemy>())
            enemy.GetComponent<GrabObjectEnemy>().AddPhysics();
    }
}
