/*
 * Walks a Floomba holding an item to its targetCharacter, and keeps following while that player's
 * hunger stays between the critical level and the maximum. The path is refreshed every half second
 * because the player moves. Any broken condition, or an arrival that ends more than 2 units from
 * the player, hands control back to FloombaStateSearch. OnStateExit resets the stopping distance
 * set on entry, so every way out restores the normal 0.4.
 */
using Photon.Pun;
using UnityEngine;

public class FloombaStateDeliverToPlayer : SimpleStateMachine.State
{
    Floomba floomba;
    float timer;

    public FloombaStateDeliverToPlayer() { }

    public override void OnStateEnter()
    {
        floomba = (Floomba)stateMachine.obj;
        // Stops 1.5 units short so it halts beside the player rather than on them; OnStateExit
        // undoes this.
        floomba.navMeshAgent.stoppingDistance = 1.5f;

        if (floomba.grabbing && floomba.targetCharacter != null)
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

        // Hunger must be strictly above HungerCritical times HungerMax and strictly below
        // HungerMax, the same window FloombaStateSearch checks when it picks a hungry player.
        if (floomba.grabbing && floomba.targetCharacter != null && (floomba.targetCharacter.playerStamina.currentHunger < GameValues.Instance.HungerMax) && (floomba.targetCharacter.playerStamina.currentHunger > (float)GameValues.Instance.HungerCritical * (float)GameValues.Instance.HungerMax))
        {
            if (timer >= 0.5f)
            {
                timer = 0.0f;
                floomba.navMeshAgent.enabled = true;
                floomba.navMeshAgent.SetDestination(floomba.targetCharacter.transform.position);
            }
            else
            {
                timer += Time.deltaTime;
            }

            float dist = Vector3.Distance(floomba.transform.position, floomba.targetCharacter.transform.position);

            if (floomba.AgentArrived && dist > 2.0f)
            {
                StartStateDelayed(new FloombaStateSearch(), 0.01f);
            }
        }
        else
        {
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
    }

    public override void OnStateExit()
    {
        floomba.navMeshAgent.stoppingDistance = 0.4f;
    }
}
