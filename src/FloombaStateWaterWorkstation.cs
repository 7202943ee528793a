/*
 * Drives a Floomba carrying a full bucket to its target module, turns it toward the spot for half
 * a second, throws the water through a networked call and then hands over to the FillBucket state.
 * OnStateEnter picks the destination once and OnStateUpdate reuses it. The timer field counts the
 * aiming delay and, once negative, marks that the throw coroutine is running. If the bucket is
 * empty or missing, the target is gone, or the module needs neither cleaning nor watering, it
 * falls back to the Search state.
 */
using UnityEngine;

public class FloombaStateWaterWorkstation : SimpleStateMachine.State
{
    Floomba floomba;
    float timer;
    Vector3 destination;

    public FloombaStateWaterWorkstation() {}

    public override void OnStateEnter()
    {
        floomba = (Floomba)stateMachine.obj;
        // Without a full bucket or a target, no path is set and the state moves to Search after
        // 0.01 s.
        if (floomba.grabbing is Bucket && (floomba.grabbing as Bucket).isFull && floomba.targetModule != null)
        {
            floomba.navMeshAgent.enabled = true;
            if (floomba.targetModule.activationTrigger)
                destination = floomba.targetModule.activationTrigger.transform.position;
            else
                destination = floomba.targetModule.transform.position;
            floomba.navMeshAgent.SetDestination(destination);
        }
        else
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
    }

    public override void OnStateUpdate()
    {
        // After the throw (timer below 0) it waits for ThrowWater to switch to FillBucket.
        if (timer < 0)
            return;

        if (floomba.IsStuck)
        {
            // Clearing the flag, the path and the velocity before sending the same destination
            // again restarts navigation from a standstill. With no target left it goes to Search
            // instead.
            floomba.IsStuck = false;
            floomba.navMeshAgent.ResetPath();
            floomba.navMeshAgent.velocity = Vector3.zero;
            floomba.navMeshAgent.enabled = true;
            if (floomba.targetModule)
                floomba.navMeshAgent.SetDestination(destination);
            else
                StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
        
        // If he holds a full bucket and the target module is dirty or needs water, he heads towards it
        if (floomba.grabbing is Bucket && (floomba.grabbing as Bucket).isFull && floomba.targetModule != null && (floomba.targetModule.IsDirty || (floomba.targetModule is ModuleHorta && (floomba.targetModule as ModuleHorta).NeedsWater)))
        {
            // && binds tighter than ||, so this reads as (arrived and within 2 units) or module in
            // reach. Having the module in reach is enough even if the agent has not arrived.
            if (floomba.AgentArrived && Vector3.Distance(floomba.transform.position, destination) < 2.0f || floomba.moduleInReach == floomba.targetModule)
            {
                if (timer < 0.5f)
                {
                    // Each frame here adds its delta and clears the path so the agent stops while
                    // turning. The throw starts on the first frame the timer has reached 0.5.
                    timer += Time.deltaTime;
                    floomba.navMeshAgent.ResetPath();
                    floomba.RotateTowards(destination);
                }
                else
                {
                    floomba.RotateTowards(destination);
                    floomba.StartCoroutine(ThrowWater());
                    // Setting the timer to -5 holds the state until the two-second coroutine
                    // switches to FillBucket.
                    timer = -5;
                }
            }
            else if (floomba.AgentArrived && Vector3.Distance(floomba.transform.position, destination) > 2.0f)
                StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
        else
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
    }

    System.Collections.IEnumerator ThrowWater() {
        // The bucket's RPC is sent to every client, this one included, with the Floomba's current
        // position and rotation.
        floomba.grabbing.photonView.RPC("ThrowWaterRPC", Photon.Pun.RpcTarget.All, floomba.transform.position, floomba.transform.rotation);
        yield return new WaitForSeconds(2);
        // This runs on the Floomba's coroutine, so it fires two seconds later while the state only
        // idles on its negative timer.
        StartState(new FloombaStateFillBucket());
    }
}
