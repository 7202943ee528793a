/*
 * Makes a cockroach skitter erratically for ten seconds and then fire Reset. Each frame the owner
 * picks a new short destination 0.5 to 2 units ahead, angled to one side, and that side is
 * re-rolled every 0.35 seconds. Every 0.2 seconds a stuck check sends the cockroach to a random
 * point in its room if it made no progress. Zig-zag steering then pauses briefly so that point is
 * not overwritten at once.
 */
using UnityEngine;

public class CockroachStateFreak : StateMachineBehaviour
{
    // Fields and Properties
    EnemyAI enemy;
    private float turnTimer;
    private float timer;
    private float lastDistance;
    private float stuckTimer;
    private bool left;
    private bool stuck;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.transform.GetComponentInParent<EnemyAI>();

        if (!enemy.photonView.IsMine)
            return;

        enemy.Agent.speed = 5.0f;
        timer = 10.0f;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!enemy.photonView.IsMine)
            return;

        if (timer > 0)
            timer -= Time.deltaTime;
        else
        {
            animator.SetTrigger("Reset");
        }

        // If the agent has stopped moving, move again
        if (stuckTimer >= 0.2f)
        {
            stuckTimer = 0.0f;

            float distance = Vector3.Distance(enemy.Agent.destination, enemy.transform.position);

            // Progress under 0.2 units since the last sample counts as stuck, for example 3.0 then
            // 2.9.
            if (Mathf.Abs(distance - lastDistance) < 0.2f)
            {
                enemy.Agent.SetDestination(enemy.lastRoom.GetRandomPosInsideRoom());
                stuck = true;
            }
            else
            {
                lastDistance = distance;
            }
        }
        else
        {
            stuckTimer += Time.deltaTime;
        }

        if (turnTimer < 0.35f)
        {
            turnTimer += Time.deltaTime;
        }
        else
        {
            // Range(0, 100) above 50 is true only for 51 to 99, so left is picked 49 percent of
            // the time.
            left = Random.Range(0, 100) > 50;
            turnTimer = 0.0f;
        }

        // After a stuck reroute, zig-zag steering waits until stuckTimer passes 0.15 seconds, so
        // the room destination gets a short run; when not stuck, steering happens every frame.
        if ((stuck && stuckTimer > 0.15f) || !stuck)
        {
            enemy.Agent.SetDestination(NextPosition());
            stuck = false;
        }
    }

    public Vector3 NextPosition()
    {
        // Left picks a yaw from -90 up to -20 degrees and right from 20 up to 90, so the cockroach
        // never heads straight on. For example, a yaw of 45 and a distance of 1.5 give a point 1.5
        // units out, turned 45 degrees right of forward.
        Quaternion direction = Quaternion.Euler(0, Random.Range(left ? -90 : 20, left ? -20 : 90), 0);
        Vector3 destination = enemy.transform.position + direction * enemy.transform.forward.normalized * Random.Range(0.5f, 2.0f);

        // The point snaps to the nearest NavMesh position within 10 units on area mask 1; if none
        // is found the raw point is kept.
        if (UnityEngine.AI.NavMesh.SamplePosition(destination, out UnityEngine.AI.NavMeshHit hit, 10.0f, 1))
            destination = hit.position;

        return destination;
    }
}
