/*
 * Sends a cockroach running toward TargetModulePosition at agent speed 4 and animation speed 4. It
 * fires Reset when scared reaches 2, when it stops closing distance, or when it arrives. Only the
 * Photon owner runs this logic.
 */
using UnityEngine;

public class CockroachStateEscapeRoom : StateMachineBehaviour
{
    // Fields and Properties
    private EnemyAI enemy;
    private float timer = 0.0f;
    private float lastDistance;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.transform.GetComponentInParent<EnemyAI>();

        if (!enemy || !enemy.photonView.IsMine)
            return;

        enemy.Agent.speed = 4.0f;
        enemy.Agent.enabled = true;

        enemy.Agent.SetDestination(enemy.TargetModulePosition);

        animator.SetFloat("AnimationSpeed", 4.0f);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!enemy || !enemy.photonView.IsMine)
            return;

        if (enemy.scared >= 2)
            animator.SetTrigger("Reset");

        // Every 0.2 seconds the distance to the destination is compared with the last sample; a
        // change under 0.1, such as 5.00 then 4.95, counts as stuck and fires Reset.
        if (timer >= 0.2f)
        {
            timer = 0.0f;

            float distance = Vector3.Distance(enemy.Agent.destination, enemy.transform.position);

            if (Mathf.Abs(distance - lastDistance) < 0.1f)
            {
                animator.SetTrigger("Reset");
            }
            else
            {
                lastDistance = distance;
            }
        }
        else
        {
            timer += Time.deltaTime;
        }

        // Arrival means the path has settled with remaining distance within stoppingDistance, and
        // the agent either has no path or is nearly still.
        if (enemy.Agent.enabled && (!enemy.Agent.pathPending && enemy.Agent.remainingDistance <= enemy.Agent.stoppingDistance))
        {
            if (!enemy.Agent.hasPath || enemy.Agent.velocity.sqrMagnitude < Mathf.Epsilon)
            {
                animator.SetTrigger("Reset");
            }
        }
    }
}
