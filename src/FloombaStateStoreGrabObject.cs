using Photon.Pun;
using UnityEngine;

/// <summary>
/// Carries the held item to targetModule and stores it there, approaching the module's
/// activationTrigger when it has one.
/// </summary>
public class FloombaStateStoreGrabObject : SimpleStateMachine.State
{
    // this time we introduce a floomba variable that we'll read as the class we want from the object
    // refer to the FloombaStateSearch class for a guide on how to use this variable
    Floomba floomba;
    float timer;
    bool done;

    public FloombaStateStoreGrabObject() { }

    public override void OnStateEnter()
    {
        floomba = (Floomba)stateMachine.obj;
        if (floomba.targetModule)
        {
            floomba.navMeshAgent.enabled = true;
            if(floomba.targetModule.activationTrigger)
            {
                floomba.navMeshAgent.SetDestination(floomba.targetModule.activationTrigger.transform.position);
            }
            else
            {
                floomba.navMeshAgent.SetDestination(floomba.targetModule.transform.position);
            }
        }
        else
        {
            // done keeps update idle until the delayed search starts.
            done = true;
            StartStateDelayed(new FloombaStateSearch(), 0.5f); // next state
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

            if (floomba.targetModule)
            {
                floomba.navMeshAgent.enabled = true;
                if (floomba.targetModule.activationTrigger)
                {
                    floomba.navMeshAgent.SetDestination(floomba.targetModule.activationTrigger.transform.position);
                }
                else
                {
                    floomba.navMeshAgent.SetDestination(floomba.targetModule.transform.position);
                }
            }
            else
            {
                StartStateDelayed(new FloombaStateSearch(), 0.01f);
            }
        }

        if (floomba.isGrabbing && floomba.targetModule != null)
        {
            float dist = Vector3.Distance(floomba.transform.position, floomba.targetModule.transform.position);

            // Arrival counts within 3 units because it walks to the trigger, which may be apart
            // from the module.
            if ((floomba.AgentArrived && dist < 3.0f) || floomba.moduleInReach == floomba.targetModule)
            {
                if (floomba.targetModule.canStoreItem)
                {
                    // Waits 0.5 seconds facing the module, then sends one store RPC and sets done.
                    if (timer < 0.50f || done)
                    {
                        timer += Time.deltaTime;
                        floomba.navMeshAgent.ResetPath();
                        floomba.RotateTowards(floomba.targetModule.transform.position);
                    }
                    else
                    {
                        floomba.RotateTowards(floomba.targetModule.transform.position);

                        // This is inside the canStoreItem check, so only the StoreItem call can
                        // run here.
                        if (!floomba.targetModule.canStoreItem && floomba.grabbing && floomba.grabbing is Bucket)
                        {
                            floomba.targetModule.photonView.RPC("SwapItem", RpcTarget.AllViaServer, floomba.photonView.ViewID, floomba.grabbing.photonView.ViewID);
                        }
                        else
                        {
                            floomba.targetModule.photonView.RPC("StoreItem", RpcTarget.AllViaServer, floomba.grabbing.photonView.ViewID);
                            floomba.charAnimator.SetBool("isGrabbing", false);
                        }

                        StartStateDelayed(new FloombaStateSearch(), 0.1f);
                        done = true;
                    }
                }
                else
                {
                    //The place is not available, start state over.
                    StartStateDelayed(new FloombaStateSearch(), 0.01f);
                }
            }
            else if (floomba.AgentArrived && dist > 3.0f || !floomba.targetModule.canStoreItem)
            {
                //If not close enough to the grabobject at the end, or the place is not available start state over.
                StartStateDelayed(new FloombaStateSearch(), 0.01f);
            }
        }
        else
        {
            //If not close enough to the grabobject at the end, or the place is not available, or the floomba is not grabbing, start state over.
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
    }
}
