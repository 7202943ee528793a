using Photon.Pun;
using System.Collections;
using UnityEngine;

/// <summary>
/// Walks to targetGrabobject and picks it up from the ground or from the module that stores it.
/// </summary>
public class FloombaStateGrabObject : SimpleStateMachine.State
{
    // this time we introduce a floomba variable that we'll read as the class we want from the object
    // refer to the FloombaStateSearch class for a guide on how to use this variable
    Floomba floomba;
    float timer;
    Vector3 objPosition;
    bool done;

    public FloombaStateGrabObject() { }

    public override void OnStateEnter()
    {
        floomba = (Floomba)stateMachine.obj;
        if (floomba.targetGrabobject == null || floomba.targetGrabobject.isBeingGrabbed || !floomba.targetGrabobject.roomWhenLastDroppedOrStored.ReachableRooms().Contains(floomba.GetCurrentRoom()))
        {
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
            // Search was already queued, but with a null target it must return before the lines
            // below read it.
            if (floomba.targetGrabobject == null)
                return;
        }

        //If the grabobject we're trying to reach is stored, because of the trigger being in the chairs, we move towards the chair.
        if(floomba.targetGrabobject.IsBeingStored && floomba.targetGrabobject.whatIsStoring.activationTrigger && !(floomba.targetGrabobject.whatIsStoring is ModuleTable))
        {
            objPosition = floomba.targetGrabobject.whatIsStoring.activationTrigger.transform.position;
        }
        else
        {
            objPosition = floomba.targetGrabobject.transform.position;
        }

        floomba.navMeshAgent.enabled = true;
        floomba.navMeshAgent.SetDestination(objPosition);
    }

    public override void OnStateUpdate()
    {
        // this is a little trick to make sure that the floomba won't try to grab the object,
        //  even if via code I coded to interrupt when another floomba is on the same task
        if (done)
            return;

        if (floomba.IsStuck)
        {
            floomba.IsStuck = false;
            floomba.navMeshAgent.ResetPath();
            floomba.navMeshAgent.velocity = Vector3.zero;
            floomba.navMeshAgent.enabled = true;

            if (floomba.targetGrabobject)
            {
                floomba.navMeshAgent.SetDestination(objPosition);
            }
            else
            {
                StartStateDelayed(new FloombaStateSearch(), 0.01f);
            }
        }

        // It gives up if the object is gone, held by someone, inside a ModuleCleaner, or its room
        // cannot reach the robot's room.
        if (!floomba.targetGrabobject || floomba.targetGrabobject.isBeingGrabbed || floomba.targetGrabobject.whatIsStoring is ModuleCleaner || !floomba.targetGrabobject.roomWhenLastDroppedOrStored.ReachableRooms().Contains(floomba.GetCurrentRoom()))
        {
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
            done = true;
            return;
        }

        //Detect if item has switched being stored or not, store new position if true.
        if(!floomba.AgentArrived)
        {
            Vector3 newPosition = Vector3.zero;
            if (floomba.targetGrabobject.IsBeingStored && floomba.targetGrabobject.whatIsStoring.activationTrigger && !(floomba.targetGrabobject.whatIsStoring is ModuleTable))
            {
                newPosition = floomba.targetGrabobject.whatIsStoring.activationTrigger.transform.position;
            }
            else
            {
                newPosition = floomba.targetGrabobject.transform.position;
            }

            if(Vector3.Distance(objPosition, newPosition) > 0.1f)
            {
                objPosition = newPosition;
                floomba.navMeshAgent.enabled = true;
                floomba.navMeshAgent.SetDestination(objPosition);
            }
        }

        // we don't want the Floomba to get _too_ close, just close enough
        float dist = Vector3.Distance(floomba.transform.position, objPosition);
        // It is close enough if it arrived within 1 unit, or the object or its storing module (not
        // a table) is in reach.
        if ((floomba.AgentArrived && dist < 1.0f) || (floomba.objectInReach == floomba.targetGrabobject || (floomba.targetGrabobject.IsBeingStored && floomba.moduleInReach == floomba.targetGrabobject.whatIsStoring && !(floomba.moduleInReach is ModuleTable))))
        {
            if (timer < 0.50f)
            {
                timer += Time.deltaTime;
                floomba.navMeshAgent.ResetPath();
                floomba.RotateTowards(floomba.targetGrabobject.transform.position);
            }
            else
            {
                floomba.RotateTowards(floomba.targetGrabobject.transform.position);
                floomba.StartCoroutine(Wait());
                done = true;
            }
        }
        else if(floomba.AgentArrived && dist > 1.0f)
        {
            //If not close enough to the grabobject at the end, start state over.
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
    }

    /// <summary>
    /// Runs over several frames: waits for the module to finish processing, waits 1 more second,
    /// grabs, then waits 1.5 seconds before searching.
    /// </summary>
    IEnumerator Wait()
    {
        if (!floomba.targetGrabobject || floomba.targetGrabobject.isBeingGrabbed)
        {
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
            yield break;
        }

        // Items inside a module that is processing are not taken until it has finished, checked
        // every 0.1 seconds.
        while (floomba.targetGrabobject.IsBeingStored && floomba.targetGrabobject.whatIsStoring.IsProcessing)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(1);

        // The object may have been stored, grabbed or destroyed during the waits, so its state is
        // checked again before the RPC.
        if (!floomba.targetGrabobject || floomba.targetGrabobject.isBeingGrabbed)
        {
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
            yield break;
        }

        if (floomba.targetGrabobject.IsBeingStored)
        {
            //if the item is being stored in a fridge, the floomba gets the item from the fridge directly so it doesnt open it.
            if (floomba.targetGrabobject.whatIsStoring is ModuleRefrigerator)
            {
                floomba.targetGrabobject.whatIsStoring.photonView.RPC("PickItem", RpcTarget.AllViaServer, floomba.photonView.ViewID, floomba.targetGrabobject.photonView.ViewID);
            }
            else
            {
                floomba.targetGrabobject.whatIsStoring.photonView.RPC("PickItem", RpcTarget.AllViaServer, floomba.photonView.ViewID);
            }
        }
        else
        {
            floomba.targetGrabobject.photonView.RPC("Grab", RpcTarget.AllViaServer, floomba.photonView.ViewID);
            floomba.charAnimator.SetBool("isGrabbing", true);
        }

        floomba.charAnimator.SetBool("isGrabbing", true);

        yield return new WaitForSeconds(1.5f);

        StartStateDelayed(new FloombaStateSearch(), 0.01f);
    }
}
