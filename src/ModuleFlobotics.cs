/*
 * Runs the charging base for a cleaning robot whose reference is kept in floomba. On initialize
 * the master client spawns the robot over the network. While the linked robot stays inside the
 * base's trigger it is flagged as recharging, and once per second Update adds energy to it if the
 * base is powered. Building the base restarts the robot in its recharge state at the base;
 * removing the base makes the robot let go of anything it holds and hides it.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using Sirenix.OdinInspector;

public class ModuleFlobotics : Module
{
    [TitleAttribute("Flobotics")]
    public GameObject floombaPrefab;
    public Floomba floomba;
    bool isFloombaNear;
    float rechargeTimer = 0;

    public override void OnInitialize()
    {
        SpawnFloomba();
    }

    protected override void Update()
    {
        // Once a second's worth of time has built up, the timer restarts from 0 and drops any
        // excess. The energy gain is truncated: a rate of 5 at efficiency 0.5 gives 2.5, which
        // adds 2.
        if (rechargeTimer >= 1f)
        {
            rechargeTimer = 0;

            if (floomba != null && isFloombaNear && isPowered)
            {
                floomba.CurrentEnergy += (int)(GameValues.Instance.roombaRechargePerSecond * currEfficiency);
            }
        }
        else
        {
            rechargeTimer += Time.deltaTime;
        }
        
        base.Update();
    }

    private void OnTriggerStay(Collider other)
    {
        // Hologram previews do not interact with the robot.
        if (!isHologramMode)
        {
            Floomba robot = other.GetComponent<Floomba>();
            // Only the linked robot recharges here.
            if (robot != null && robot == floomba)
            {
                robot.IsRecharging = true;
                isFloombaNear = true;
                floomba.charAnimator.SetBool("isCharging", true);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!isHologramMode)
        {
            Floomba robot = other.GetComponent<Floomba>();
            if (robot != null && robot == floomba)
            {
                robot.IsRecharging = false;
                isFloombaNear = false;
                floomba.charAnimator.SetBool("isCharging", false);
            }
        }
    }

    void SpawnFloomba()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            // This base's ViewID is passed as instantiation data. Only the master client creates
            // the scene object, but the spawn sound plays on every client.
            object[] data = new object[] { base.photonView.ViewID };
            PhotonNetwork.InstantiateSceneObject(floombaPrefab.name, storeTransform.position, storeTransform.rotation, 0, data);
        }

        FMODUnity.RuntimeManager.PlayOneShot("event:/06_Items/04_Cleaner_Robot/Drone_Spawn", transform.position);
    }

    public override void OnConstruct()
    {
        // Nothing happens here until a robot reference has been assigned to floomba.
        if (floomba != null)
        {
            floomba.stateMachine.Start(new FloombaStateBaseRecharge());
            floomba.gameObject.SetActive(true);
            floomba.transform.position = storeTransform.position;
        }
    }

    public override void OnDeconstruct()
    {
        if (floomba != null)
        {
            floomba.stateMachine.Start(new FloombaStateBaseRecharge());

            // Anything the robot holds is released on all clients through the server before the
            // robot is hidden.
            if (floomba.grabbing)
            {
                floomba.grabbing.photonView.RPC("Ungrab", RpcTarget.AllViaServer);
            }

            floomba.charAnimator.SetBool("isGrabbing", false);
            floomba.gameObject.SetActive(false);
            // The hidden robot is parked at the base, so it reappears there on the next
            // OnConstruct.
            floomba.transform.position = storeTransform.position;
        }
    }
}
