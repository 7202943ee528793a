/*
 * Runs a networked cleaning or food robot whose behaviour is a SimpleStateMachine, started in the
 * recharge state and ticked in Update by the owning client. Update stops the agent while the game
 * is paused and drains energy once a second unless the robot is recharging. When energy reaches
 * zero or the home base loses power, it forces the recharge state, and it shows or hides a
 * NoEnergy balloon on every client through an RPC. The Find methods search the shared bucket and
 * module lists and store their choice in targetGrabobject or targetModule. On network spawn, the
 * home base is linked from the instantiation data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleStateMachine;
using UnityEngine;
using UnityEngine.AI;
using Photon.Pun;
using ExitGames.Client.Photon;
using HighlightingSystem;

public class Floomba : Character, IPunInstantiateMagicCallback
{
    /// <summary>
    /// Holds every live robot: Start adds it and OnDestroy removes it. FindBucket reads it so that
    /// two robots do not target one bucket.
    /// </summary>
    public static List<Floomba> floombas = new List<Floomba>();
    public int currentEnergy = 0;
    public bool IsRecharging = false;
    public Module homeBase;
    public Module targetModule = null;
    public GrabObject targetGrabobject = null;
    public Character targetCharacter = null;
    public Machine stateMachine;
    public NavMeshAgent navMeshAgent = null;
    public float timer = 0;

    private bool _fullCharge;
    public FloombaType type;
    [HideInInspector]
    public ModuleTooltipBalloon tooltipBalloon;
    public float turnSpeed = 9f;

    #region Getters
    public bool fullCharge
    {
        get { return _fullCharge; }
        // A change broadcasts the balloon state to all clients; setting the same value again sends
        // nothing.
        set
        {
            if (value != _fullCharge)
            {
                photonView.RPC("NoEnergyBalloon", RpcTarget.All, value);
            }
            _fullCharge = value;
        }
    }
    /// <summary>
    /// True once the path is computed and the remaining distance is within stopping distance, and
    /// either there is no path or the agent has stopped moving. False while the agent is disabled.
    /// </summary>
    public bool AgentArrived
    {
        get
        {
            return
                navMeshAgent.isActiveAndEnabled &&
                !navMeshAgent.pathPending &&
                navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance &&
                (!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f);
        }
    }
    public int CurrentEnergy
    {
        get { return currentEnergy; }
        // Clamped to 0..MaxEnergy; code that writes currentEnergy directly skips the clamp.
        set { currentEnergy = Mathf.Clamp(value, 0, MaxEnergy); }
    }
    public int MaxEnergy
    {
        get { return (int)GameValues.Instance.roombaMaxEnergy; }
    }
    #endregion


    private Rigidbody _rigidbody;
    public override void Start()
    {
        if (!floombas.Contains(this))
        {
            floombas.Add(this);
        }
        base.Start();
        _rigidbody = GetComponent<Rigidbody>();

        grabTrigger = GetComponentInChildren<GrabTrigger>();
        navMeshAgent = GetComponent<NavMeshAgent>();
        // LateUpdate turns the robot toward its velocity instead.
        navMeshAgent.updateRotation = false;

        stateMachine = new Machine();
        stateMachine.obj = this;
        stateMachine.Start(new FloombaStateBaseRecharge());
        // The robot starts with full energy.
        currentEnergy = MaxEnergy;

        // The balloon is created as a child, centred on the robot and hidden until NoEnergyBalloon
        // shows it.
        tooltipBalloon = (Instantiate(Resources.Load("TooltipBalloonHUD"), transform) as GameObject).GetComponent<ModuleTooltipBalloon>();
        tooltipBalloon.transform.localPosition = Vector3.zero;
        tooltipBalloon.canvas.SetActive(false);
    }

    public void LateUpdate()
    {
        // Only the owner turns the robot and drives its animator flag.
        if (photonView.IsMine)
        {
            if (navMeshAgent != null && navMeshAgent.velocity.sqrMagnitude > Mathf.Epsilon)
            {
                Vector3 lookDir = Vector3.RotateTowards(transform.forward, navMeshAgent.velocity.normalized, turnSpeed * Time.deltaTime, 0);
                transform.rotation = Quaternion.LookRotation(lookDir);
            }
            else if (_rigidbody != null)
            {
                _rigidbody.angularVelocity = Vector3.zero;
            }

            charAnimator.SetBool("isGrabbing", isGrabbing);

        }
    }

    #region Stuck check
    private float stuckTimer = 0;
    private float lastDistance = 0;
    public bool IsStuck;

    /// <summary>
    /// Once a second, compares the distance to the destination with the last stored sample; a
    /// change under 0.12 (0.03 / 0.25) flags IsStuck. Example: 5.00 then 4.95 is stuck, but 5.00
    /// then 4.80 is not. A sample is stored only when the robot moved enough, so a stuck robot
    /// keeps comparing against the older distance.
    /// </summary>
    public void CheckStuck()
    {
        if (AgentArrived)
        {
            stuckTimer = 0;
            IsStuck = false;
            return;
        }

        if (stuckTimer >= 1.0f)
        {
            stuckTimer = 0;
            float distance = Vector3.Distance(navMeshAgent.destination, transform.position);
            if (Mathf.Abs(distance - lastDistance) < 0.03f / 0.25f)
            {
                IsStuck = true;
            }
            else
            {
                lastDistance = distance;
                IsStuck = false;
            }
        }
        else
            stuckTimer += Time.deltaTime;
    }


    #endregion

    #region Find target
    public GrabObject FindBucket()
    {
        targetGrabobject = null;
        if (Bucket.buckets != null && Bucket.buckets.Count > 0)
        {
            // Keeps buckets that nobody holds and whose last drop or store room can reach the
            // robot's current room.
            List<Bucket> validBuckets = Bucket.buckets.FindAll(obj => !obj.isBeingGrabbed && obj.roomWhenLastDroppedOrStored.ReachableRooms().Contains(GetCurrentRoom()));
            if (validBuckets.Count > 0)
            {
                List<Bucket> ret = validBuckets;
                // Also drops buckets stored in a ModuleCleaner and buckets any robot already
                // targets. targetGrabobject was cleared above, so this robot's own earlier choice
                // is eligible again.
                ret.RemoveAll(b => ( b.whatIsStoring is ModuleCleaner) || floombas.Any(f => f.targetGrabobject == b));
                if (ret.Count > 0)
                {
                    var dist = GetCurrentRoom().DistanceFromOtherRooms();
                    // Orders buckets by the room distance from the robot's current room, nearest
                    // first.
                    ret.Sort((x, y) => dist[x.roomWhenLastDroppedOrStored].CompareTo(dist[y.roomWhenLastDroppedOrStored]));
                    targetGrabobject = ret[0];
                    return targetGrabobject;
                }
            }
        }

        return null;
    }
    #endregion

    #region Clean
    [PunRPC]
    public void CleanRPC(bool clean)
    {
    }

    #endregion

    #region Finding stuff
    /// <summary>
    /// Bit flags combined with |; each bit adds one filter to FindModules, and Sort orders the
    /// result by straight-line distance.
    /// </summary>
    [System.Flags]
    public enum SearchFlag : short
    {
        None = 0,
        Storing = 1 << 0,
        Powered = 1 << 1,
        Reachable = 1 << 2,
        Dirty = 1 << 3,
        Sort = 1 << 4
    }

    public List<Module> FindModules<T>(SearchFlag flags = SearchFlag.Powered | SearchFlag.Reachable | SearchFlag.Sort)
    {

        bool forStoring = (flags & SearchFlag.Storing) == SearchFlag.Storing;
        bool powered = (flags & SearchFlag.Powered) == SearchFlag.Powered;
        bool reachable = (flags & SearchFlag.Reachable) == SearchFlag.Reachable;
        bool dirty = (flags & SearchFlag.Dirty) == SearchFlag.Dirty;
        // Doors never qualify; with Reachable, a module without a room is skipped.
        List<Module> validModules = Singleton<ModuleManager>.Instance.Modules.FindAll(
                    obj => obj.isActiveAndEnabled && !(obj is ModuleDoor) && obj is T && (!powered || obj.isPowered) && (!forStoring || obj.canStoreItem) && (!dirty || obj.IsDirty) && (!reachable || (obj.currentRoom && obj.currentRoom.ReachableRooms().Contains(GetCurrentRoom()))));

        if ((flags & SearchFlag.Sort) == SearchFlag.Sort)
        {
            validModules.Sort((x, y) => Vector3.Distance(transform.position, x.transform.position).CompareTo(Vector3.Distance(transform.position, y.transform.position)));
        }
        return validModules;
    }

    /// <summary>
    /// Overwrites targetModule with the first match, or with null when nothing matches.
    /// </summary>
    public Module FindModule<T>(SearchFlag flags = SearchFlag.Powered | SearchFlag.Reachable | SearchFlag.Sort)
    {
        var ret = FindModules<T>(flags);
        targetModule = null;
        if (ret.Count > 0)
        {
            targetModule = ret[0];
        }

        return targetModule;
    }

    public GrabObject FindNearObject<T>()
    {
        return null;
    }

    /// <summary>
    /// Dirty reachable modules come first, nearest first and regardless of power. Failing that, it
    /// picks the first powered, reachable ModuleHorta by distance that NeedsWater.
    /// </summary>
    public Module FindModuleToWater()
    {
        targetModule = null;
        SearchFlag flags = SearchFlag.Reachable | SearchFlag.Dirty | SearchFlag.Sort;
        var dirty = FindModule<Module>(flags);
        if (dirty != null)
        {
            targetModule = dirty;
            return targetModule;
        }
        var hortas = FindModules<ModuleHorta>();
        foreach (var h in hortas)
        {
            if (((ModuleHorta)h).NeedsWater)
            {
                targetModule = h;
                return targetModule;
            }
        }
        return null;
    }
    #endregion

    private void OnDestroy()
    {
        floombas.Remove(this);
    }

    #region Network
    /// <summary>
    /// Receives Photon callbacks only while enabled.
    /// </summary>
    private void OnEnable()
    {
        PhotonNetwork.AddCallbackTarget(this);
    }

    private void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }
    #endregion
    public override void Update()
    {
        // While paused, the agent is halted and nothing else runs.
        if (Singleton<LoopManager>.Instance.GamePaused)
        {
            if (navMeshAgent.enabled && navMeshAgent.isOnNavMesh && !navMeshAgent.isStopped)
            {
                navMeshAgent.isStopped = true;
            }
            return;
        }
        // Resumes the agent on every unpaused frame.
        if (navMeshAgent.enabled && navMeshAgent.isOnNavMesh)
            navMeshAgent.isStopped = false;

        if (outlineHighlight)
        {
            highlighter.Hover(currHighlightColor);
        }

        CheckStuck();

        if (tooltipBalloon)
        {
            tooltipBalloon.transform.rotation = Quaternion.LookRotation(CameraManager.Instance.virtualCamera.transform.forward, Vector3.up);
        }

        if (photonView.IsMine)
        {
            // Only the owner advances the state machine.
            stateMachine.Update();
            if (grabTrigger != null && isGrabbing)
            {
                // The held object moves halfway to the grab trigger each frame, easing it into the
                // hand.
                grabbing.transform.position = Vector3.Lerp(grabbing.transform.position, grabTrigger.transform.position, 0.5f);
            }

            // Zero energy also sets fullCharge, whose setter shows the balloon; a home base
            // without power alone does not set it.
            if (currentEnergy <= 0 || !homeBase.isPowered)
            {
                if (currentEnergy <= 0)
                {
                    fullCharge = true;
                }

                // A robot holding something is not forced to recharge, and its balloon is hidden.
                if (!isGrabbing)
                {
                    charAnimator.SetBool("isGrabbing", false);
                    charAnimator.SetBool("isLowBattery", true);
                    if (!IsRecharging && !tooltipBalloon.isShowing)
                    {

                        photonView.RPC("NoEnergyBalloon", RpcTarget.All, true);
                    }
                    // Starts a fresh recharge state on every frame the condition holds.
                    stateMachine.StartState(new FloombaStateBaseRecharge());
                }
                else
                {
                    if (tooltipBalloon.isShowing)
                    {
                        photonView.RPC("NoEnergyBalloon", RpcTarget.All, false);
                    }
                }
            }
            else
            {
                // The balloon is hidden only while fullCharge is false.
                if (tooltipBalloon.isShowing && !fullCharge)
                {

                    photonView.RPC("NoEnergyBalloon", RpcTarget.All, false);
                }
                charAnimator.SetBool("isLowBattery", false);
            }

            timer -= Time.deltaTime;
            if (timer <= 0f)
            {
                // Drains ceil(roombaEnergySpentPerSecond / 2) once per second, floored at 0; with
                // a rate of 5 that is 3 per tick.
                if (!IsRecharging)
                    currentEnergy = Mathf.Max(currentEnergy - Mathf.CeilToInt(GameValues.Instance.roombaEnergySpentPerSecond / 2f), 0);
                timer = 1f;
            }
        }
    }

    [PunRPC]
    public void NoEnergyBalloon(bool show)
    {
        if (show)
            tooltipBalloon.ShowBalloon("NoEnergy");
        else
            tooltipBalloon.HideBalloon("NoEnergy");
    }

    public void RotateTowards(Vector3 to)
    {
        Vector3 dir = to - transform.position;
        // Turns at most 10 radians per second toward the target point.
        float step = 10f * Time.deltaTime;
        Vector3 newDir = Vector3.RotateTowards(transform.forward, dir, step, 0);
        transform.rotation = Quaternion.LookRotation(newDir);
    }

     void IPunInstantiateMagicCallback.OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // The first instantiation value is the dock's PhotonView ID, and the robot and the dock's
        // ModuleFlobotics are linked both ways.
        object[] instantiationData = photonView.InstantiationData;
        if (instantiationData.Length > 0)
        {
            PhotonView dockView = PhotonView.Find((int)instantiationData[0]);
            ModuleFlobotics module = dockView.GetComponent<ModuleFlobotics>();
            homeBase = module;
            module.floomba = this;
        }
    }

    public enum FloombaType
    {
        Cleaner,
        Food
    }
}
