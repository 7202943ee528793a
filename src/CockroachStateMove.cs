/*
 * Walks a ground cockroach to its next goal. The goal is one of four: flee from the nearest player
 * when scared and not taunted, walk to a target module to hide in it, cross into another room
 * through a door, or patrol toward a random point in its room. Only the Photon owner steers, but
 * any client can start the walking loop sound, and the shared Cockroach.walkingSounds count limits
 * it to two cockroaches at once. Each update checks for stalls, retargets if the module can no
 * longer get dirty, and on arrival either flees again, fires ToggleHide beside the module, or
 * fires Reset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class CockroachStateMove : StateMachineBehaviour
{
    // Fields and Properties
    private Cockroach enemy;
    /// <summary>
    /// Set by SetDestination only when the goal is the target module itself; only then does arrival
    /// fire ToggleHide.
    /// </summary>
    private bool hide;
    /// <summary>
    /// The agent's stoppingDistance as it was on entry; stall handling raises it, and OnStateExit
    /// restores it.
    /// </summary>
    private float stoppingDistance;
    private float timer = 0.0f;
    private float lastDistance;
    private int loopSFXWalk;
    /// <summary>
    /// True while this state holds one of the two walking sound slots.
    /// </summary>
    private bool playedSFX;
    private bool mine;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.transform.GetComponentInParent<Cockroach>();

        mine = enemy.photonView.IsMine;

        if (!enemy || !mine)
            return;

        enemy.CheckStun();

        if (!enemy.Agent.enabled)
            enemy.Agent.enabled = true;

        if (enemy.Agent.isOnNavMesh)
        {
            stoppingDistance = enemy.Agent.stoppingDistance;

            SetSpeed();
            SetAnimationSpeed(animator);
            SetDestination();
            enemy.GetComponent<Rigidbody>().isKinematic = true;
        }
        else
        {
            // Off the NavMesh the agent cannot follow a path, so the state resets right away.
            animator.SetTrigger("Reset");
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!enemy)
            return;

        PlayWalkingSFX();

        if (!mine)
            return;

        if (timer >= 0.2f)
        {
            timer = 0.0f;

            float distance = Vector3.Distance(enemy.Agent.destination, enemy.transform.position);

            // Every 0.2 seconds, progress under 0.3 units (for example 4.0 then 3.8) counts as a
            // stall. Each stall raises stoppingDistance by 0.2, so a blocked goal counts as
            // reached sooner. Once a stall finds it already above 2.0, Reset fires.
            if (Mathf.Abs(distance - lastDistance) < 0.3f)
            {
                if (enemy.Agent.stoppingDistance > 2.0f)
                    animator.SetTrigger("Reset");

                enemy.Agent.stoppingDistance += 0.2f;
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

        // A module that can no longer become dirty is dropped by retargeting, and the path is
        // rebuilt.
        if (enemy && enemy.TargetModule && !enemy.TargetModule.canBecomeDirty)
        {
            enemy.UpdateTarget();
            SetDestination();
        }

        if (enemy.Agent.enabled && enemy.Agent.isOnNavMesh && (!enemy.Agent.pathPending && enemy.Agent.remainingDistance <= enemy.Agent.stoppingDistance))
        {
            if (!enemy.Agent.hasPath || enemy.Agent.velocity.sqrMagnitude < Mathf.Epsilon)
            {
                if (enemy.scared > 0 && !enemy.taunted)
                {
                    SetSpeed();
                    SetAnimationSpeed(animator);
                    SetDestination();
                }
                else if (enemy.hasTarget && hide && Vector3.Distance(enemy.transform.position, enemy.TargetModule.transform.position) < 1.5f)
                {
                    animator.SetTrigger("ToggleHide");
                }
                else
                {
                    animator.SetTrigger("Reset");
                }
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy.Agent.stoppingDistance = stoppingDistance;

        // Frees the walking sound slot so another cockroach can take it.
        if (playedSFX)
        {
            AudioManager.StopLoop(loopSFXWalk);

            enemy.loopingSounds.Remove(loopSFXWalk);

            Cockroach.walkingSounds--;
            playedSFX = false;
        }
    }

    private void PlayWalkingSFX()
    {
        // A sound starts only when a player controlled on this client is within 5 units, and only
        // while fewer than two cockroaches are already playing it.
        if (playedSFX || Cockroach.walkingSounds >= 2) return;

        foreach (PlayerCharacter player in MultiplayerManager.instance.playerCharacters)
        {
            if (Vector3.Distance(player.transform.position, enemy.transform.position) < 5.0f && player.photonView.IsMine)
            {
                Cockroach.walkingSounds++;
                playedSFX = true;
                loopSFXWalk = AudioManager.PlayLoop("event:/05_Enemies/basic_enemy_walk", enemy.transform);

                enemy.loopingSounds.Add(loopSFXWalk);
                break;
            }
        }
    }
    /// <summary>
    /// Flee speed while scared is above 0 and the cockroach is not taunted, otherwise
    /// alienMoveSpeed.
    /// </summary>
    public void SetSpeed()
    {
        if (enemy.scared > 0 && !enemy.taunted)
            enemy.Agent.speed = enemy.alienFleeSpeed;
        else if (enemy.hasTarget)
            enemy.Agent.speed = enemy.alienMoveSpeed;
        else
            enemy.Agent.speed = enemy.alienMoveSpeed;
    }
    /// <summary>
    /// Animation speed 4 while fleeing, otherwise 2.
    /// </summary>
    public void SetAnimationSpeed(Animator animator)
    {
        if (enemy.scared > 0 && !enemy.taunted)
            animator.SetFloat("AnimationSpeed", 4);
        else if (enemy.hasTarget)
            animator.SetFloat("AnimationSpeed", 2);
        else
            animator.SetFloat("AnimationSpeed", 2);
    }
    public void SetDestination()
    {
        hide = false;

        // Off the NavMesh the cockroach is dropped to a height of 0.1, and no destination is set
        // on this call.
        if (enemy.Agent && !enemy.Agent.isOnNavMesh)
        {
            enemy.transform.position = new Vector3(enemy.transform.position.x, 0.1f, enemy.transform.position.z);
            return;
        }

        enemy.Agent.ResetPath();
        enemy.enemyMesh.SetActive(true);

        if (enemy.scared > 0 && !enemy.taunted)
        {
            Vector3 destination = enemy.GetFleePosition(enemy.GetNearestPlayerTransform().position, GameValues.Instance.FleeDistance);
            enemy.Agent.SetDestination(destination);
        }
        else if (enemy.TargetModule == null || !enemy.TargetModule.canBecomeDirty)
        {
            // pos stays Vector3.zero when there is no room, or when the room returns zero; a
            // random offset of up to one unit on x and z is then used instead.
            Vector3 pos = Vector3.zero;

            if (enemy.lastRoom)
            {
                pos = enemy.lastRoom.GetRandomPosInsideRoom();
            }

            if (pos == Vector3.zero)
            {
                pos = enemy.transform.position + new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));
            }

            Vector3 direction = pos - enemy.transform.position;
            // The step toward pos is capped at PatrolDistance: with pos 10 units away and
            // PatrolDistance 4 it goes 4 units that way, and with pos 3 units away it goes the
            // full 3.
            Vector3 destination = enemy.transform.position + Vector3.ClampMagnitude(direction.normalized * GameValues.Instance.PatrolDistance, direction.magnitude);

            enemy.Agent.SetDestination(destination);
        }
        else if (enemy.TargetModule.GetCurrentRoom().Length == 2 && enemy.animator.GetBool("CrossDoor"))
        {
            foreach (ShipRoom room in enemy.TargetModule.GetCurrentRoom())
            {
                if (room != enemy.lastRoom)
                {
                    enemy.Agent.SetDestination(room.GetRandomPosInsideRoom());
                    enemy.animator.SetBool("CrossDoor", false);
                }
            }
        }
        else
        {
            // For a one-room module in a room other than its last room, the cockroach first walks
            // into that room. Otherwise, including a two-room module without CrossDoor, it paths
            // to TargetModulePosition and sets hide so that arrival fires ToggleHide.
            foreach (ShipRoom room in enemy.TargetModule.GetCurrentRoom())
            {
                if (enemy.TargetModule.GetCurrentRoom().Length == 1 && room != enemy.lastRoom)
                {
                    enemy.Agent.SetDestination(room.GetRandomPosInsideRoom());
                }
                else
                {
                    enemy.Agent.SetDestination(enemy.TargetModulePosition);
                    hide = true;
                }
            }
        }
    }
}
