using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries a bucket that is not full to the nearest clean faucet and puts it there, or swaps it.
/// </summary>
public class FloombaStateFillBucket : SimpleStateMachine.State
{
    // this time we introduce a floomba variable that we'll read as the class we want from the object
    // refer to the FloombaStateSearch class for a guide on how to use this variable
    Floomba floomba;
    float timer;
    List<Module> faucets;
    bool done;

    public FloombaStateFillBucket() { }

    public override void OnStateEnter()
    {
        floomba = (Floomba)stateMachine.obj;
        Bucket buck = floomba.grabbing as Bucket;

        if (buck && !buck.IsFull)
        {
            faucets = floomba.FindModules<ModuleFaucet>(Floomba.SearchFlag.Reachable);
            // ModuleFaucet.Instance is always added to the list. The Sort below orders faucets by
            // room distance.
            faucets.Add(ModuleFaucet.Instance);
            faucets.RemoveAll(m => m.IsDirty);
            var dist = floomba.GetCurrentRoom().DistanceFromOtherRooms();
            faucets.Sort((x, y) => dist[x.currentRoom].CompareTo(dist[y.currentRoom]));

            // With every faucet dirty it goes to recharge and keeps holding the bucket.
            if (faucets.Count == 0)
            {
                done = true;
                StartStateDelayed(new FloombaStateBaseRecharge(), 0.5f);
                return;
            }
            floomba.targetModule = faucets[0];
            floomba.navMeshAgent.enabled = true;
            floomba.navMeshAgent.SetDestination(floomba.targetModule.transform.position);
        }
        else
        {
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
    }

    public override void OnStateUpdate()
    {
        //If done, quit, this fixes a bug where the floomba keeps trying to store the bucket in a module even tho it should've been done with it.
        if(done)
        {
            return;
        }

        // while walking towards the module, check if it find a clean faucet on its way
        faucets = floomba.FindModules<ModuleFaucet>(Floomba.SearchFlag.Reachable);
        faucets.RemoveAll(m => m.IsDirty);
        foreach (var faucet in faucets)
        {
            float faucetDist = Vector3.Distance(faucet.transform.position, floomba.transform.position);
            if (faucetDist <= 2.0f)
            {
                floomba.targetModule = faucet;
                floomba.navMeshAgent.enabled = true;
                floomba.navMeshAgent.SetDestination(floomba.targetModule.transform.position);
                break;
            }
        }

        if (floomba.IsStuck)
        {
            floomba.IsStuck = false;
            floomba.navMeshAgent.ResetPath();
            floomba.navMeshAgent.velocity = Vector3.zero;
            floomba.navMeshAgent.enabled = true;

            if (floomba.targetModule)
            {
                floomba.navMeshAgent.SetDestination(floomba.targetModule.transform.position);
            }
            else
            {
                StartStateDelayed(new FloombaStateSearch(), 0.01f);
            }
        }

        // If the target or the held item is lost, it stops and searches again.
        if (!floomba.targetModule || !floomba.grabbing)
        {
            done = true;
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
            return;
        }

        float dist = Vector3.Distance(floomba.transform.position, floomba.targetModule.transform.position);
        if ((floomba.AgentArrived && dist < 1.5f) || floomba.moduleInReach == floomba.targetModule)
        {
            // Waits 0.5 seconds facing the faucet before the hand-off RPC is sent, so the hand-off
            // happens once.
            if (timer < 0.50f)
            {
                timer += Time.deltaTime;
                floomba.navMeshAgent.ResetPath();
                floomba.RotateTowards(floomba.targetModule.transform.position);
            }
            else
            {
                floomba.RotateTowards(floomba.targetModule.transform.position);
                // A faucet that cannot take an item gets a swap; otherwise the bucket is stored
                // and the grab animation ends.
                if (!floomba.targetModule.canStoreItem && floomba.grabbing)
                {
                    floomba.targetModule.photonView.RPC("SwapItem", RpcTarget.AllViaServer, floomba.photonView.ViewID, floomba.grabbing.photonView.ViewID);
                }
                else
                {
                    floomba.targetModule.photonView.RPC("StoreItem", RpcTarget.AllViaServer, floomba.grabbing.photonView.ViewID);
                    floomba.charAnimator.SetBool("isGrabbing", false);
                }

                done = true;
                StartStateDelayed(new FloombaStateSearch(), 0.01f); // next state
            }
        }
        else if (floomba.AgentArrived && dist > 1.5f)
        {
            //If not close enough to the module at the end, start state over.
            StartStateDelayed(new FloombaStateSearch(), 0.01f);
        }
    }
}
