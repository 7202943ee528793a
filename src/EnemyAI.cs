/*
 * Drives a networked alien that walks or flies on a NavMesh toward ship modules, flees players
 * holding cleaning tools, and leaves a room when the room area changes. Update does its heavy work
 * every 0.3 seconds. On that tick it switches the agent, rigidbody and animator on or off, moves
 * this enemy between the enemies lists of the rooms it enters, runs the scare check on the owning
 * client, and refreshes the target if UpdateTarget asked for it. Targeting starts from lastRoom,
 * which LastKnownRoom keeps at the last room found at the enemy's position. Clean stuns or buffs
 * the enemy depending on its mutation, and Die or LostInSpace remove it from the spawn list and
 * destroy it over the network.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Photon.Pun;
using UnityEngine.Events;
using Sirenix.OdinInspector;
using FMODUnity;
using System.Linq;
using Barmetler.RoomSystem;

public class EnemyAI : MonoBehaviourPun
{
    public GameObject enemyMesh;

    [SerializeField]
    Color defaultOutlineColor;

    [SerializeField, EventRef, FoldoutGroup("Audio")]
    string deathSFX = default;

    [SerializeField, EventRef, FoldoutGroup("Audio")]
    string plagueSFX = default;

    public Cockroach.Mutations mutation = Cockroach.Mutations.None;

    /// <summary>
    /// Raw encouraged flag; the encouraged property also reports true while waterBuffed is set.
    /// </summary>
    public bool _encouraged = false;
    public bool waterBuffed = false;

    private ShipRoom currentRoom = null;

    public Animator animator;

    private bool isHidden = false;
    private bool updateTargetSoon = true;

    private NavMeshAgent agent;

    private Module targetModule = null;
    private Vector3 targetModulePosition;

    public bool encouraged
    {
        // Either source of encouragement counts; the setter writes only _encouraged, so clearing
        // it leaves a water buff in place.
        get { return _encouraged || waterBuffed; }
        set { _encouraged = value; }
    }
    protected Vulnerable vulnerable;
    private CreateDirtBelow dirtComponent;
    private HighlightingSystem.Highlighter highlighter;
    protected float cleanTimer = 0f;
    /// <summary>
    /// 0 when calm. Update sets it to 1 for a nearby full bucket or broom and to 2 for a spray in
    /// use, only when it was 0 and the enemy is not taunted.
    /// </summary>
    public int scared = 0;
    public bool inVisibleRoom = false;

    public GameObject spitObj;

    public UnityAction<EnemyAI> OnAlienDestroyed;

    public ShipRoom lastRoom;

    public bool taunted = false;
    public ModuleLamp tauntedBy;

    /// <summary>
    /// Set by Update when the enemy's recorded room is inactive; on the next tick Update disables
    /// the agent, collisions, the animator and the whole GameObject.
    /// </summary>
    public bool inactive = false;
    public float keepActiveTimer;

    /// <summary>
    /// Keeps the old lastRoom when the position lies outside every room, so callers get the last
    /// room the enemy was inside, or null if it has never been in one.
    /// </summary>
    ShipRoom LastKnownRoom()
    {
        ShipRoom room = RoomManager.Instance.GetRoomThatContains(transform.position);
        if (room != null)
            lastRoom = room;
        return lastRoom;
    }

    public void CheckStun()
    {
        if (vulnerable.isStunned)
        {
            animator.SetTrigger("Stun");
        }
    }

    #region getters
    public bool IsHidden
    {
        get
        {
            return isHidden;
        }
    }

    public NavMeshAgent Agent
    {
        get { return agent; }
        set { agent = value; }
    }

    public Vulnerable Vulnerable
    {
        get { return vulnerable; }
        set { vulnerable = value; }
    }

    public Module TargetModule
    {
        get { return targetModule; }
        set { targetModule = value; }
    }

    public bool hasTarget
    {
        get { return targetModule != null; }
    }

    public GameObject EnemyMesh
    {
        get
        {
            return enemyMesh;
        }
        set
        {
            enemyMesh = value;
        }
    }

    public Vector3 TargetModulePosition
    {
        get
        {
            return targetModulePosition;
        }
        set
        {
            targetModulePosition = value;
        }
    }

    /// <summary>
    /// Scales the base speed by one plus the buff. With _alienBuffSpeed at 0.5 and encouraged on,
    /// the buff is 1.5, so a base of 2 becomes 5.
    /// </summary>
    public float alienMoveSpeed
    {
        get
        {
            return GameValues.Instance.alienMoveSpeed * (1 + alienBuffSpeed);
        }
    }

    public float alienFlyingSpeed
    {
        get
        {
            return GameValues.Instance.alienFlyingSpeed * (1 + alienBuffSpeed);
        }
    }

    public float alienFleeSpeed
    {
        get
        {
            return GameValues.Instance.alienFleeSpeed * (1 + alienBuffSpeed);
        }
    }

    public float alienBuffSpeed
    {
        // Encouragement adds a flat 1 to the buff, which on its own doubles every speed.
        get { return _alienBuffSpeed + (encouraged ? 1 : 0); }
        set { _alienBuffSpeed = value; }
    }
    #endregion

    protected void Awake()
    {
        dirtComponent = GetComponent<CreateDirtBelow>();
        vulnerable = GetComponent<Vulnerable>();
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();
        highlighter = GetComponent<HighlightingSystem.Highlighter>();
        // Seeds lastRoom so the first Update tick can register the enemy in its room.
        LastKnownRoom();
    }

    protected virtual void Start()
    {
        highlighter.constantColor = defaultOutlineColor;
        // Unsubscribed again in OnDestroy.
        RoomManager.Instance.areaChangedCallback += EscapeRoom;
    }

    private void EscapeRoom()
    {
        // Only the owner reacts, and only when not stunned and the room just opened is this
        // enemy's last room. Encouraged enemies always escape; others escape when Random.Range(0,
        // 100) returns 51 to 99, just under half the time.
        if (photonView.IsMine && !vulnerable.isStunned && RoomManager.Instance.lastOpened == lastRoom && (encouraged || Random.Range(0, 100) > 50))
        {
            gameObject.SetActive(true);
            int players = MultiplayerManager.instance.playerCharacters.Count;
            bool foundExit = false;
            // Aims at a random point in the first other room reached through an open door. If no
            // door is open, targetModulePosition keeps its old value while the trigger still
            // fires.
            foreach (ModuleDoor door in lastRoom.spaceshipDoors)
            {
                if (foundExit)
                    break;
                if (door.IsOpened)
                    foreach (ShipRoom room in door.ConnectedRooms)
                        if (room != lastRoom)
                        {
                            targetModulePosition = room.GetRandomPosInsideRoom();
                            foundExit = true;
                            break;
                        }
            }
            animator.SetTrigger("EscapeRoom");
        }
    }

    public float _alienBuffSpeed;
    private float updateTimer;
    public float flyingTurnSpeed;

    protected virtual void Update()
    {
        if (keepActiveTimer > 0)
            keepActiveTimer -= Time.deltaTime;

        // Pins the animator's child transform to the enemy's origin so the animated mesh cannot
        // drift from the agent's position.
        if (animator.transform.localPosition != Vector3.zero)
        animator.transform.localPosition = Vector3.zero;

        // With updateRotation off, the enemy turns toward its velocity at flyingTurnSpeed radians
        // per second. Otherwise any physics spin is cleared.
        if (!Agent.updateRotation && Agent.velocity.sqrMagnitude > Mathf.Epsilon)
        {
            Vector3 lookDir = Vector3.RotateTowards(transform.forward, Agent.velocity.normalized, flyingTurnSpeed * Time.deltaTime, 0);
            transform.rotation = Quaternion.LookRotation(lookDir);
        }
        else
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb && rb.angularVelocity != Vector3.zero)
                rb.angularVelocity = Vector3.zero;
        }

        // Heavy work runs once updateTimer exceeds 0.3 seconds, and then the timer resets to 0.
        if (updateTimer > 0.3f)
        {
            // In NavMesh avoidance a lower priority number wins, so encouraged enemies push past
            // other enemies.
            agent.avoidancePriority = encouraged ? 48 : 49;

            // Resets scale to the originalScale stored by GrabObjectEnemy.
            transform.localScale = GetComponent<GrabObjectEnemy>().originalScale;

            Rigidbody rigidbody = GetComponent<Rigidbody>();

            // Returns early without resetting updateTimer, so an inactive enemy skips room
            // tracking, scaring and targeting.
            if (inactive)
            {
                if (agent.enabled)
                {
                    agent.enabled = false;
                }
                if (rigidbody && rigidbody.detectCollisions)
                {
                    rigidbody.detectCollisions = false;
                }
                if (animator.enabled)
                {
                    animator.enabled = false;
                }
                gameObject.SetActive(false);
                return;
            }

            // A stunned enemy keeps its agent disabled until the stun ends.
            if (!vulnerable.isStunned && !agent.enabled)
            {
                agent.enabled = true;
            }
            if (rigidbody && !rigidbody.detectCollisions)
            {
                rigidbody.detectCollisions = true;
            }
            if (!animator.enabled)
            {
                animator.enabled = true;
            }

            // Removes and then re-adds this enemy, so only its recorded room lists it.
            if (lastRoom != null)
                lastRoom.enemies.Remove(this);
            ShipRoom previousRoom = lastRoom;

            LastKnownRoom();

            // Entering an inactive room is not recorded: lastRoom reverts to the previous room,
            // which may be null. Only an enemy whose kept room is itself inactive gets flagged
            // below.
            if (lastRoom != null && previousRoom != lastRoom && lastRoom.inactive)
                lastRoom = previousRoom;

            if (lastRoom != null)
                lastRoom.enemies.Add(this);

            if (lastRoom != null && lastRoom.inactive)
                inactive = true;

            // Scare logic runs only on the owning client and never for Leader mutations or
            // encouraged enemies, whose scared value is left as it was.
            if (photonView.IsMine && mutation != Cockroach.Mutations.Leader && !encouraged)
            {
                bool scaryPlayerNear = false;
                foreach (PlayerCharacter player in MultiplayerManager.instance.playerCharacters)
                {
                    float minDistance = float.MaxValue;
                    float maxDist = 0;
                    if (player.isGrabbing)
                    {
                        // Waterproof enemies ignore buckets, and Shell enemies with an active
                        // shell ignore brooms.
                        if (player.grabbing is Bucket && mutation == Cockroach.Mutations.Waterproof)
                        {
                            continue;
                        }
                        if (player.grabbing is Broom && mutation == Cockroach.Mutations.Shell && (this as Cockroach).shellActive)
                        {
                            continue;
                        }

                        // A spray in use scares within 10 units of a point one unit in front of
                        // the spray, measured from the spray rather than the player.
                        if (player.grabbing is Spray && player.grabbing.isBeingUsed)
                        {
                            maxDist = 10;
                            minDistance = Vector3.Distance(player.grabbing.transform.position + player.grabbing.transform.forward, transform.position);
                            if (minDistance < maxDist)
                            {
                                scaryPlayerNear = true;
                                // The scare starts once; later ticks keep it while any scary
                                // player stays in range.
                                if (scared == 0 && !taunted)
                                {
                                    scared = 2;
                                    targetModule = null;
                                    animator.SetTrigger("Scared");
                                }
                                // Stops at the first scary player; the remaining players are not
                                // checked.
                                break;
                            }
                        }
                        else if (player.grabbing is Bucket && (player.grabbing as Bucket).isFull || player.grabbing is Broom)
                        {
                            // By operator precedence this branch is taken for a full bucket or for
                            // any broom, and it measures from the player within 3 units.
                            maxDist = 3f;
                            minDistance = Vector3.Distance(player.transform.position, transform.position);
                            if (minDistance < maxDist)
                            {
                                scaryPlayerNear = true;
                                if (scared == 0 && !taunted)
                                {
                                    scared = 1;
                                    targetModule = null;
                                    // A flying enemy gets no Scared trigger here, though scared is
                                    // still set and its target cleared.
                                    if (!animator.GetBool("Flying"))
                                        animator.SetTrigger("Scared");
                                }
                                break;
                            }
                        }
                    }
                }
                // With no scary player in range, scared returns to 0 on this tick.
                if (!scaryPlayerNear)
                    scared = 0;
            }
            // A pending target request waits until the enemy is in a known room, because the
            // search starts from lastRoom.
            if (updateTargetSoon && lastRoom != null)
            {
                UpdateTargetNow();
                updateTargetSoon = false;
            }
            updateTimer = 0;
        }
        else
        {
            updateTimer += Time.deltaTime;
        }
    }

    private void CheckHighlight()
    {
        // Fades the outline off over 0.25 seconds when no room is known, the room's fog of war is
        // active or the enemy is stunned; otherwise fades it on.
        if (currentRoom == null || (currentRoom != null && currentRoom.fogofWar.fogofWarActive || vulnerable.isStunned))
        {
            highlighter.ConstantOff(0.25f);
        }
        else
        {
            highlighter.ConstantOn(0.25f);
        }
    }

    /// <summary>
    /// Sorts all players by distance and takes the first one; returns null when there are no
    /// players.
    /// </summary>
    public Transform GetNearestPlayerTransform()
    {
        PlayerCharacter target = null;
        if (MultiplayerManager.instance.playerCharacters.Count > 0)
            target = MultiplayerManager.instance.playerCharacters.OrderBy(player =>
            {
                return Vector3.Distance(transform.position, player.transform.position);
            }).ToList()[0];

        return target != null ? target.transform : null;
    }

    /// <summary>
    /// Reverses the direction toward sourcePosition, turns it by a random whole-degree yaw from
    /// -FleeAngleVariation up to one less than FleeAngleVariation, and goes fleeDistance units.
    /// Example: with the source 2 units east, angle 0 and distance 3, the point is 3 units west. It
    /// then snaps to the nearest NavMesh point within 10 units on area mask 1, or keeps the raw
    /// point if none is found.
    /// </summary>
    public Vector3 GetFleePosition(Vector3 sourcePosition, float fleeDistance = 1)
    {
        Vector3 runningPosition = transform.position - Quaternion.Euler(0, Random.Range(-(int)GameValues.Instance.FleeAngleVariation, (int)GameValues.Instance.FleeAngleVariation), 0) * (sourcePosition - transform.position).normalized * fleeDistance;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(runningPosition, out hit, 10f, 1))
        {
            runningPosition = hit.position;
        }
        return runningPosition;
    }

    public ShipRoom GetCurrentRoom() => LastKnownRoom();

    /// <summary>
    /// Leaves the room list and stops the agent before the death sound and effect, then leaves
    /// SpawnManager's list and destroys the networked object.
    /// </summary>
    public virtual void Die()
    {
        if (lastRoom)
            lastRoom.enemies.Remove(this);

        agent.isStopped = true;

        AudioManager.PlayOneShot(deathSFX, transform.position);

        GetComponent<AlienDiesFX>().StartAnimation();

        Singleton<SpawnManager>.Instance.Enemies.Remove(this);
        PhotonNetwork.Destroy(photonView);
    }

    /// <summary>
    /// Unlike Die, checks isOnNavMesh before stopping, counts a kill only when stunned, and raises
    /// tension by alienEliminatedTension; it plays no sound and does not touch the room's enemies
    /// list.
    /// </summary>
    protected virtual void LostInSpace()
    {
        Debug.Log("");

        if (vulnerable.isStunned)
        {
            LoopManager.Instance.hasKilled = true;
        }
        if (agent.isOnNavMesh)
        {
            agent.isStopped = true;
        }
        GetComponent<AlienDiesFX>().StartAnimation();
        LoopManager.Instance.AddTensionLevel(GameValues.Instance.alienEliminatedTension);

        Singleton<SpawnManager>.Instance.Enemies.Remove(this);
        PhotonNetwork.Destroy(photonView);
    }

    public virtual void OnDestroy()
    {
        // Guards against a RoomManager that is already gone during teardown.
        if (RoomManager.Instance && RoomManager.Instance.areaChangedCallback != null)
            RoomManager.Instance.areaChangedCallback -= EscapeRoom;
    }

    /// <summary>
    /// Pauses the agent for 0.1 seconds only when it is moving, so a hit on an already stopped
    /// agent schedules no AfterHit and does not restart it.
    /// </summary>
    public virtual void WasHit()
    {
        if (!agent.isStopped)
        {
            agent.isStopped = true;
            Invoke("AfterHit", 0.1f);
        }
    }

    public virtual void AfterHit()
    {
        agent.isStopped = false;
    }

    #region Clean
    /// <summary>
    /// A null argument means the current target. Returns true when there is no module or it is
    /// disabled, deconstructing, in use, already dirty, a door, or unable to become dirty.
    /// </summary>
    public bool AbortAction(Module module = null)
    {
        if (module == null)
        {
            module = TargetModule;
        }

        bool abort = false;

        abort = abort || module != null && module is ModuleDoor && ((ModuleDoor)module).IsOpened;
        abort = abort || (module == null || (module != null && !module.enabled));
        abort = abort || (module != null && module.IsDeconstructing);
        abort = abort || (module != null && module.WhoIsUsing != null);
        abort = abort || (module != null && module.IsDirty);
        abort = abort || (module != null && module is ModuleDoor);
        abort = abort || (module != null && !module.canBecomeDirty);

        return abort;
    }

    public bool CanTargetModule(Module module = null)
    {
        return !AbortAction(module);
    }

    /// <summary>
    /// Network entry point that forwards to Clean, with clean deciding whether the hit stuns.
    /// </summary>
    [PunRPC]
    public void CleanRPC(bool clean)
    {
        Clean(clean);
    }

    [PunRPC]
    public void CleanRPC(bool clean, bool fromBucket = false)
    {
        Clean(clean, fromBucket);
    }

    /// <summary>
    /// Handles a water or cleaning hit. Mutations can absorb it before any stun is applied.
    /// </summary>
    protected void Clean(bool stun = true, bool fromBucket = false)
    {
        if (stun)
        {
            // Waterproof enemies are never stunned by water. They shake off any stun unless being
            // stored, reset their water buff timer and become encouraged through waterBuffed.
            if (mutation == Cockroach.Mutations.Waterproof)
            {
                if (vulnerable.isStunned && !GetComponent<GrabObject>().IsBeingStored)
                {
                    vulnerable.Unstun();
                }

                (this as Cockroach).waterHitEffect.Play();

                agent.speed = alienMoveSpeed;
                (this as Cockroach).waterBuffTimer = 0;
                waterBuffed = true;

                return;
            }

            // An active shell absorbs every hit, and only a bucket breaks it, shrinking the shell
            // to zero over one second.
            if (mutation == Cockroach.Mutations.Shell && (this as Cockroach).shellActive)
            {
                if (fromBucket)
                {
                    (this as Cockroach).shellActive = false;
                    LeanTween.scale((this as Cockroach).shell, Vector3.zero, 1f).setEaseInCubic();
                }

                return;
            }

            GameObject fx = Instantiate(Resources.Load<GameObject>("FX_WaterHit"), Vector3.zero, Quaternion.identity);
            fx.transform.position = transform.position;
        }

        // Set even when stun is false.
        cleanTimer = 5;

        // Hidden enemies are not stunned.
        if (!isHidden && vulnerable != null && stun)
        {
            vulnerable.Stun();
        }


        // Stops running coroutines when the current target is no longer valid.
        if (!CanTargetModule())
        {
            StopAllCoroutines();
        }
    }
    #endregion

    /// <summary>
    /// When no module is found, TargetModule becomes null while TargetModulePosition keeps its
    /// previous value.
    /// </summary>
    public void UpdateTargetNow()
    {
        TargetModule = FindModuleToTarget();

        if (TargetModule == null)
            TargetModule = FindModuleToTarget(true);

        if (TargetModule != null)
            TargetModulePosition = TargetModule.transform.position;
    }

    /// <summary>
    /// Deferred: Update runs UpdateTargetNow on its next 0.3 second tick, once lastRoom is known.
    /// </summary>
    public void UpdateTarget()
    {
        updateTargetSoon = true;
    }

    /*******************************
     * SEARCH FOR MODULE
     *******************************/
    #region Search
    public Module FindModuleToTarget(bool searchInConnectedRooms = false)
    {
        // Needs lastRoom to be set. Visits reachable rooms nearest first and stops at the first
        // room with any targetable module, leaving out faucets, shops and ventilation shafts.
        var validModules = new List<Module>();
        var reachableRooms = lastRoom.ReachableRooms();
        var distances = lastRoom.DistanceFromOtherRooms();
        // Orders rooms by their entry in the distance table from lastRoom.
        reachableRooms.Sort((x, y) => distances[x].CompareTo(distances[y]));

        foreach (var room in reachableRooms)
        {
            foreach (Module module in Singleton<ModuleManager>.Instance.Modules)
            {
                if (module.currentRoom == room
                    && !module.ObjectId.Equals("Faucet")
                    && !(module is ModuleVentilationShaft)
                    && !module.ObjectId.Equals("Shop") && CanTargetModule(module))
                    validModules.Add(module);
            }
            if (validModules.Count > 0)
                break;
        }

        if (validModules.Count > 0)
        {
            // Ascending order, so the lowest Priority() wins; with priorities 3 and 1, the module
            // with 1 is returned.
            validModules.Sort((Module x, Module y) => x.Priority().CompareTo(y.Priority()));
            return validModules[0];
        }
        return null;
    }
    #endregion
}
