/*
 * Carries a full bucket to targetCharacter while that player is sleeping or dirty, throws the
 * water on them, then goes back to filling the bucket. Once it is within 2 units in the same room,
 * or has the player in reach, it stops and turns toward them for half a second before starting
 * ThrowWater. The done flag freezes OnStateUpdate while the coroutine runs, so the throw fires
 * once. Losing the bucket, the water or the target returns control to FloombaStateSearch.
 */
using Photon.Pun;
using System.Collections;
using UnityEngine;

public class FloombaStateWakePlayer : SimpleStateMachine.State
{
    Floomba floomba;
    float timer;
    bool done;

    public FloombaStateWakePlayer() { }

    public override void OnStateEnter()
    {
        floomba = (Floomba)stateMachine.obj;
        if (floomba.grabbing is Bucket && (floomba.grabbing as Bucket).isFull && floomba.targetCharacter != null)
        {
            floomba.navMeshAgent.enabled = true;
            floomba.navMeshAgent.SetDestination(floomba.targetCharacter.transform.position);
        }
        else
        {
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
    }

    public override void OnStateUpdate()
    {
        if (done)
        {
            return;
        }

        if (floomba.IsStuck)
        {
            floomba.IsStuck = false;
            floomba.navMeshAgent.ResetPath();
            floomba.navMeshAgent.velocity = Vector3.zero;
            floomba.navMeshAgent.enabled = true;

            if (floomba.targetCharacter)
            {
                floomba.navMeshAgent.SetDestination(floomba.targetCharacter.transform.position);
            }
            else
            {
                StartStateDelayed(new FloombaStateSearch(), 0.01f);
            }
        }

        if (floomba.grabbing is Bucket && (floomba.grabbing as Bucket).isFull && floomba.targetCharacter != null)
        {
            // The goal is met once the player is neither sleeping nor dirty, so it stops chasing
            // them.
            if (floomba.targetCharacter.isSleeping || (floomba.targetCharacter as PlayerCharacter).playerStamina.currentDirtiness > 0)
            {
                float dist = Vector3.Distance(floomba.transform.position, floomba.targetCharacter.transform.position);
                
                // The same-room check stops a player in another room who is within 2 units from
                // counting as reached.
                if ((floomba.GetCurrentRoom() == floomba.targetCharacter.GetCurrentRoom() && dist <= 2.0f) || floomba.characterInReach == floomba.targetCharacter)
                {
                    if (timer < 0.50f)
                    {
                        timer += Time.deltaTime;
                        floomba.navMeshAgent.ResetPath();
                        floomba.RotateTowards(floomba.targetCharacter.transform.position);
                    }
                    else
                    {
                        floomba.RotateTowards(floomba.targetCharacter.transform.position);
                        floomba.StartCoroutine(ThrowWater());
                        done = true;
                    }

                }
                else if (floomba.AgentArrived && dist > 2.0f)
                {
                    // The path ended more than 2 units from the player, so FloombaStateSearch
                    // chooses a task again.
                    StartStateDelayed(new FloombaStateSearch(), 0.01f);
                }

            }
            else
               StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
        else
        {
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
    }

    IEnumerator ThrowWater()
    {
        floomba.grabbing.photonView.RPC("ThrowWaterRPC", RpcTarget.All, floomba.transform.position, floomba.transform.rotation);
        // Waits 2 seconds for the throw before FloombaStateFillBucket takes over; done stays set,
        // so this state does nothing in between.
        yield return new WaitForSeconds(2.0f); 

        StartState(new FloombaStateFillBucket());
    }
}
