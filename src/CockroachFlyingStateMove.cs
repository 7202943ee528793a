/*
 * Drives a flying cockroach while its animator is in the move state. On entry every client starts
 * a looping ping-pong tween that moves the agent's base offset between 1.0 and 1.2, so the body
 * bobs, and only the Photon owner sets up the agent and picks a target. Each update the owner
 * either flees, when scared is above 1 and it is not taunted, or re-rolls its target every 0.5 to
 * 2 seconds through UpdateTarget. It then steers toward the target and fires Spit once it is close
 * and canSpit allows it. The stored tween id lets OnStateExit cancel the bob.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;

public class CockroachFlyingStateMove : StateMachineBehaviour
{
    // Fields and Properties
    private EnemyAI enemy;
    /// <summary>
    /// Cached ownership of the photon view; clients that do not own it only run the bobbing tween.
    /// </summary>
    private bool mine;
    /// <summary>
    /// Id of the bobbing tween, used to cancel it from inside its own callback and on exit.
    /// </summary>
    private int heightTweenId;
    private Transform target;
    private float updateTargetTimer;
    /// <summary>
    /// scared and scaredTimer throttle fleeing: a flee point is chosen, kept for 0.5 seconds, then
    /// chosen again on the following frame.
    /// </summary>
    private bool scared;
    private float scaredTimer;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.transform.GetComponentInParent<EnemyAI>();
        animator.ResetTrigger("Move");
        mine = enemy.photonView.IsMine;

        if (!enemy)
            return;

        enemy.gameObject.layer = 18;

        heightTweenId = LeanTween.value(1.0f, 1.2f, 0.3f).setLoopPingPong().setEaseInOutQuad().setOnUpdate((value) =>
        {
            // If the enemy is destroyed while the tween loops, the tween cancels itself so it
            // stops writing to a dead agent.
            if (!enemy)
            {
                LeanTween.cancel(heightTweenId);
                return;
            }

            enemy.Agent.baseOffset = value;
        }).id;

        if (!mine)
            return;

        enemy.Agent.enabled = true;
        enemy.Agent.speed = enemy.alienFlyingSpeed;
        enemy.Agent.stoppingDistance = 2.0f;
        // The first player character is only an initial destination; UpdateTarget below may
        // replace it or clear the target.
        enemy.Agent.SetDestination(MultiplayerManager.instance.playerCharacters[0].transform.position);
        SetAnimationSpeed(animator);
        UpdateTarget();

        // The rigidbody is made kinematic so physics does not push against the agent's movement.
        enemy.GetComponent<Rigidbody>().isKinematic = true;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!enemy || !mine)
            return;

        // While fleeing, Spit is reset every frame so no spit fires, and target is cleared so the
        // follow step below does not override the flee path.
        if (enemy.scared > 1 && !enemy.taunted)
        {
            if (scared)
            {
                animator.ResetTrigger("Spit");

                scaredTimer += Time.deltaTime;
                if (scaredTimer > 0.5f)
                {
                    scaredTimer = 0.0f;
                    scared = false;
                }
            }
            else
            {
                scared = true;

                Vector3 destination = enemy.GetFleePosition(enemy.GetNearestPlayerTransform().position, GameValues.Instance.FleeDistance);
                enemy.Agent.SetDestination(destination);
            }
            
            target = null;
        }
        else
        {
            if (enemy.taunted)
                animator.ResetTrigger("Spit");

            // updateTargetTimer starts at 0, counts down, and once it goes below zero it is reset
            // to a random 0.5 to 2 seconds and the target is re-rolled.
            if (updateTargetTimer >= 0.0f)
                updateTargetTimer -= Time.deltaTime;
            else
            {
                updateTargetTimer = UnityEngine.Random.Range(0.5f, 2.0f);
                UpdateTarget();
            }
        }

        // While a player is targeted, the destination tracks that player's current position every
        // frame.
        if (target && enemy.Agent && enemy.Agent.enabled)
            enemy.Agent.SetDestination(target.position);

        SetAnimationSpeed(animator);

        // A spit needs the agent to have arrived within stoppingDistance (2.0 from entry), the
        // target still under 6 units away, and canSpit true; the spit state clears canSpit as soon
        // as it starts.
        if (enemy.Agent.enabled && enemy.Agent.isOnNavMesh && !enemy.Agent.pathPending && enemy.Agent.remainingDistance <= enemy.Agent.stoppingDistance && 
            target && Vector3.Distance(enemy.transform.position, target.position) < 6.0f && (enemy as Cockroach).canSpit)
        {
            enemy.transform.LookAt(target);
            animator.SetTrigger("Spit");
        }
    }
    public void SetAnimationSpeed(Animator animator)
    {
        // Uses the same threshold as the flee branch: animation speed 3 while scared is above 1,
        // otherwise 2.
        if (enemy.scared > 1)
            animator.SetFloat("AnimationSpeed", 3);
        else
            animator.SetFloat("AnimationSpeed", 2);
    }
    public void UpdateTarget()
    {
        enemy.enemyMesh.SetActive(true);

        // An agent off the NavMesh is dropped to a height of 0.1, keeping its x and z.
        if (enemy.Agent && !enemy.Agent.isOnNavMesh)
        {
            enemy.transform.position = new Vector3(enemy.transform.position.x, 0.1f, enemy.transform.position.z);
        }

        // A taunted cockroach heads for a random point within one unit of the taunter and has no
        // spit target.
        if (enemy.taunted)
        {
            Vector3 randomPos = UnityEngine.Random.insideUnitSphere;
            enemy.Agent.SetDestination(enemy.tauntedBy.transform.position + randomPos);
            target = null;
            return;
        }

        // Candidates are living players whose last room is reachable from the cockroach's last
        // room and who are under 15 units away.
        List<PlayerCharacter> players = new List<PlayerCharacter>();

        foreach (PlayerCharacter player in MultiplayerManager.instance.playerCharacters)
        {
            if (!enemy.lastRoom.ReachableRooms().Contains(player.lastRoom) || player.dead)
                continue;

            players.Add(player);
        }
        players = players.FindAll(p => Vector3.Distance(p.transform.position, enemy.transform.position) < 15.0f);

        IEnumerable<EnemyAI> otherFlyingCockroaches = enemy.lastRoom.enemies.Where(e => !e.Vulnerable.isStunned && (e as Cockroach).mutation == Cockroach.Mutations.Flying && e != enemy);
        // The chance is 100 minus 25 for each other non-stunned flying cockroach in the room,
        // floored at 30. With two others it is 50 percent; with three or more it is 30. On a miss,
        // or with no candidates, the target is cleared and the cockroach wanders to a random point
        // in its room.
        bool isTargetingPlayer = players.Count > 0 && UnityEngine.Random.Range(0, 100) < Mathf.Max(100 - otherFlyingCockroaches.Count() * 25, 30);

        if (isTargetingPlayer)
            target = players[UnityEngine.Random.Range(0, players.Count)].transform;
        else
        {
            target = null;
            enemy.Agent.enabled = true;
            enemy.Agent.SetDestination(enemy.lastRoom.GetRandomPosInsideRoom());
        }
    }
    /// <summary>
    /// Only the bobbing tween is cancelled here; the stun and unstun states start their own offset
    /// tweens.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        LeanTween.cancel(heightTweenId);
    }
}
