using UnityEngine;

/// <summary>
/// Sends the robot home and waits there until its energy is high enough to go back to searching.
/// </summary>
public class FloombaStateBaseRecharge : SimpleStateMachine.State
{
    // this time we introduce a floomba variable that we'll read as the class we want from the object
    // refer to the FloombaStateSearch class for a guide on how to use this variable
    Floomba floomba;
    float timer;

    public FloombaStateBaseRecharge() { }

    public override void OnStateEnter()
    {
        floomba = (Floomba)stateMachine.obj;
        floomba.navMeshAgent.enabled = true;
        floomba.navMeshAgent.SetDestination(floomba.homeBase.transform.position);
        // The first check runs 0.2 seconds after entering, and later checks run every 1.5 seconds.
        timer = 0.2f;
    }

    public override void OnStateUpdate()
    {
        timer -= Time.deltaTime;
        if (timer <= 0.0f)
        {
            // If the agent stopped short of the base and is not charging, the path to the base is
            // asked for again.
            if (floomba.AgentArrived && !floomba.IsRecharging)
            {
                floomba.navMeshAgent.enabled = true;
                floomba.navMeshAgent.SetDestination(floomba.homeBase.transform.position);
            }

            // With fullCharge set it waits for full energy and clears the flag; otherwise a
            // quarter of MaxEnergy is enough, e.g. 25 of 100.
            if(floomba.fullCharge)
            {
                if (floomba.CurrentEnergy >= floomba.MaxEnergy)
                {
                    floomba.fullCharge = false;
                    StartState(new FloombaStateSearch());
                    return;
                }
            }
            else
            {
                if (floomba.CurrentEnergy >= floomba.MaxEnergy*0.25f)
                {
                    StartState(new FloombaStateSearch());
                    return;
                }
            }
            timer = 1.5f;
        }
    }
}
