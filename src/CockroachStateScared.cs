/*
 * Passes straight through the scared state. It clears any pending Spit trigger and immediately
 * fires a trigger for the next state, so the move state does the actual fleeing.
 */
using UnityEngine;

public class CockroachStateScared : StateMachineBehaviour
{
    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.ResetTrigger("Spit");

        if (Random.Range(0, 100) < 0)
            animator.SetTrigger("FreakOut");
        else
            animator.SetTrigger("Move");
    }
}
