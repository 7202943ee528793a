/*
 * Runs a networked spaceship door that players hold to open or close, plus egg slots on its two
 * sides and a dirt state. Awake averages each side's slot positions, links the door to rooms named
 * in the Photon instantiation data, and seeds slotToEgg with null for every slot. Each frame
 * Update works out activation from dirt and room cores, then runs three countdowns: keepOpenTimer
 * starts the close preview, previewTimer closes the door once no player is near, and holdTimer
 * ends a hold. Only the owning view writes the animator, and closing broadcasts CleanRPC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.AI;
using DesignPatterns;
using Photon.Pun;
using TMPro;
using Rewired.Utils;
using System.Runtime.CompilerServices;
using HedgehogTeam.EasyTouch;
using Sirenix.OdinInspector;

public class ModuleDoor : Module, IPunObservable
{
    [TitleAttribute("SPACESHIP DOOR", horizontalLine:true)] [SerializeField]
    private Animator doorAnimator;
                                              
    [SerializeField] private float openTimePerStage = 2f;

    public Transform playerInteractPositionPositive, playerInteractPositionNegative;
    public Transform[] eggPositionPos, eggPositionNeg;
    /// <summary>
    /// Cache filled lazily by allEggSlots, with positive slots first and negative slots after them.
    /// </summary>
    private List<Transform> _allEggSlots;
    public int maxEggs = 3;

    /// <summary>
    /// Maps each slot to the egg in it, or null when empty; Awake adds every slot, so direct
    /// indexing by slot finds a key from then on.
    /// </summary>
    public Dictionary<Transform, Egg> slotToEgg = new Dictionary<Transform, Egg>();

    /// <summary>
    /// The cache is rebuilt whenever it is null or empty, so with both arrays empty it is rebuilt
    /// on every access.
    /// </summary>
    public List<Transform> allEggSlots
    {
        get
        {
            if (_allEggSlots == null || _allEggSlots.Count == 0)
            {
                _allEggSlots = new List<Transform>();
                foreach (var t in eggPositionPos)
                {
                    _allEggSlots.Add(t);
                }

                foreach (var t in eggPositionNeg)
                {
                    _allEggSlots.Add(t);
                }
            }

            return _allEggSlots;
        }
    }

    /// <summary>
    /// Stops at the first occupied slot; false when no slot holds an egg or there are no slots.
    /// </summary>
    public bool hasAnyEgg
    {
        get
        {
            foreach (var eggSlot in allEggSlots)
            {
                if (slotToEgg[eggSlot] != null)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Builds a new list of occupied slots' eggs in slot order, positive side first; empty when no
    /// egg is stored.
    /// </summary>
    public List<Egg> eggs
    {
        get
        {
            var result = new List<Egg>();
            foreach (var eggSlot in allEggSlots)
            {
                var eggInSlot = slotToEgg[eggSlot];
                if (eggInSlot != null)
                {
                    result.Add(eggInSlot);
                }
            }

            return result;
        }
    }

    private ShipRoom[] connectedRooms;

    public ShipRoom[] ConnectedRooms
    {
        get { return connectedRooms; }
        set { connectedRooms = value; }
    }

    private Transform currentplayerInteractPosition;
    private NavMeshAgent agent;
    private float keepOpenTimer = 0;
    private float previewTimer = 0;
    private float cleanTimerMax = 5f;
    
    private float cleanTimer = 0f;

    public bool cleanTimerUp = true;

    /// <summary>
    /// The door counts as open while Opened is set or the CloseTimer preview value is still above
    /// zero, so it stays open throughout the close preview.
    /// </summary>
    public bool IsOpened => doorAnimator != null && (doorAnimator.GetBool("Opened") || doorAnimator.GetFloat("CloseTimer") > 0);
    public bool isActivated;
    public List<Renderer> emissionRenderers;

    private float holdTimer = 0;
    private bool wasActivated;

    /// <summary>
    /// Mean world positions of each side's egg slots, set once in Awake and compared against room
    /// centers by PositivePosition.
    /// </summary>
    Vector3 mediumPositivePosition = Vector3.zero;
    Vector3 mediumNegativePosition = Vector3.zero;

    void Awake()
    {
        foreach (var t in eggPositionPos)
        {
            mediumPositivePosition += t.position;
        }

        foreach (var t in eggPositionNeg)
        {
            mediumNegativePosition += t.position;
        }

        // Summed positions divided by the slot count give the mean, e.g. slots at x 0 and x 2 give
        // x 1.
        mediumNegativePosition /= eggPositionNeg.Length;
        mediumPositivePosition /= eggPositionPos.Length;

        // Each instantiation data entry is looked up as a GameObject name, and the ShipRoom found
        // there is added to ConnectedRooms and told about this door.
        if (photonView.InstantiationData != null)
        {
            var rooms = new List<ShipRoom>();
            foreach (string id in photonView.InstantiationData)
            {
                var shipRoom = GameObject.Find(id).GetComponent<ShipRoom>();
                rooms.Add(shipRoom);
                //possible multiple same door
                shipRoom.spaceshipDoors.Add(this);
                shipRoom.spaceshipDoors.Add(this);
            }

            ConnectedRooms = rooms.ToArray();
        }
        
        ModuleManager.Instance.Modules.Add(this);

        // Seeding every slot with null is what lets hasAnyEgg, eggs and the spawn checks index
        // slotToEgg directly.
        foreach (var eggPos in allEggSlots)
        {
            slotToEgg[eggPos] = null;
        }

        base.Awake();
    }

    public override int Priority()
    {
        return 3;
    }

    void Update()
    {
        base.Update();
        // While paused, base.Update still runs but none of the door logic below does.
        if (LoopManager.Instance.GamePaused)
        {
            return;
        }

        this.isActivated = CheckActivation();
        // On the rising edge of activation the close preview is switched off by setting it to -1;
        // on the falling edge an open door gets a fresh keep-open countdown.
        if (isActivated && !wasActivated)
        {
            previewTimer = -1;
            wasActivated = true;
        }
        else if (!isActivated && wasActivated)
        {
            if (IsOpened)
            {
                ResetOpenTimer();
            }
            wasActivated = false;
        }

        // Light strips take the on or off color every frame, and the emission keyword is enabled
        // first so the emission color is applied.
        foreach (Renderer r in emissionRenderers)
        {
            if (!r.material.IsKeywordEnabled("_EMISSION"))
                r.material.EnableKeyword("_EMISSION");
            r.material.SetColor("_EmissionColor", isActivated ? GameValues.Instance.lightStripOnColor: GameValues.Instance.lightStripOffCurrentColor);
        }

        // cleanTimer only runs after ResetCleanTimer clears cleanTimerUp; once it reaches zero,
        // cleanTimerUp is set again and the timer is held at 0.
        if (isDirty)
        {
            if (!cleanTimerUp)
            {
                cleanTimer -= Time.deltaTime;
            }

            if (cleanTimer <= 0f)
            {
                cleanTimerUp = true;
                cleanTimer = 0f;
            }

            // The dirt balloon shows only while a player is inside a connected room, and is hidden
            // otherwise or once the door is no longer dirty.
            if (ConnectedRooms.Any(room => room.HasAnyPlayerInside()))
            {
                ShowDirtBalloon(true);
            }
            else if (tooltipBalloon.isShowing)
            {
                ShowDirtBalloon(false);
            }
        }
        else if (tooltipBalloon.isShowing)
        {
            ShowDirtBalloon(false);
        }

        // A non-negative previewTimer is a live close countdown. Any player character within 3
        // units pins it at 1, so the door closes about a second after everyone has moved away;
        // dropping below zero closes it.
        if (previewTimer >= 0)
        {
            if (MultiplayerManager.instance.playerCharacters.Any(p => Vector3.Distance(p.transform.position, transform.position) < 3))
            {
                previewTimer = 1f;
            }

            previewTimer -= Time.deltaTime;
            if (previewTimer < 0f)
            {
                CloseDoorManual();
            }
        }

        // The owner copies the countdown into CloseTimer, which IsOpened reads back.
        if (photonView.IsMine)
        {
            doorAnimator.SetFloat("CloseTimer", previewTimer);
        }

        // While a player is using the door, holdTimer runs down; at zero an open door gets a fresh
        // keep-open countdown and the interaction is cancelled.
        if (whoIsUsing != null)
        {
            holdTimer -= Time.deltaTime;
            if (holdTimer < 0)
            {
                if (doorAnimator.GetBool("Opened"))
                {
                    ResetOpenTimer();
                }

                CancelProcessing();
                holdTimer = 0;
            }
        }
        else if (holdTimer > 0)
        {
            // The interaction ended with hold time still left, so an open door is closed right
            // away.
            if (doorAnimator.GetBool("Opened"))
            {
                CloseDoorManual();
                CancelInvoke();
            }
        }

        // keepOpenTimer only runs down while the door is not activated; reaching zero arms the
        // close preview.
        if (keepOpenTimer > 0 && !isActivated)
        {
            keepOpenTimer -= Time.deltaTime;
            if (keepOpenTimer <= 0)
            {
                StartCloseTimer();
            }
        }

        // The balloon takes the virtual camera's forward direction so it faces the view.
        if (tooltipBalloon)
        {
            tooltipBalloon.transform.rotation =
                Quaternion.LookRotation(CameraManager.Instance.virtualCamera.transform.forward, Vector3.up);
        }
    }

    /// <summary>
    /// True when the room's center is strictly closer to the positive side's mean slot position; a
    /// tie counts as negative.
    /// </summary>
    public bool PositivePosition(ShipRoom room)
    {
        float distanceToPositive = Vector3.Distance(room.centeredPosition, mediumPositivePosition);
        float distanceToNegative = Vector3.Distance(room.centeredPosition, mediumNegativePosition);
        if (distanceToPositive < distanceToNegative)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// With random false, returns the first empty slot in array order; with random true, picks
    /// uniformly among the empty ones. Returns null when that side has no empty slot.
    /// </summary>
    public Transform GetEmptyEggSlotPosition(bool positive, bool random = true)
    {
        var positionsSet = positive ? eggPositionPos : eggPositionNeg;

            List<Transform> eggSlot = new();
            foreach (var eggPos in positionsSet)
            {
                if (slotToEgg[eggPos] == null)
                {
                    if (random)
                    {
                        eggSlot.Add(eggPos);
                    }
                    else
                    {
                        return (eggPos);
                    }
                }
            }

            if (random && eggSlot.Count > 0)
            {
                return eggSlot[Random.Range(0, eggSlot.Count)];
            }

            return null;
    }

    /// <summary>
    /// Entering quarantine calls Clean(true) on every egg currently stored in a slot.
    /// </summary>
    public override void OnStartQuarantine()
    {
        foreach (var egg in eggs)
        {
            egg.Clean(true);
        }
    }

    /// <summary>
    /// Quarantine blocks spawning; otherwise an egg may spawn while fewer than maxEggs slots across
    /// both sides are filled, e.g. with maxEggs 3 and two filled slots the result is true.
    /// </summary>
    public bool CanSpawnAnEgg()
    {
        if (InQuarantine)
        {
            return false;
        }

        int eggCount = allEggSlots.FindAll(slot => slotToEgg[slot] != null).Count;
        if (eggCount < maxEggs)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A side is allowed only if every slot on the opposite side is empty and the overall cap
    /// allows one more egg, so eggs gather on one side at a time.
    /// </summary>
    public bool CanSpawnOnSide(bool positive)
    {
        Transform[] correctSlots;
        Transform[] emptySlots;
        if (positive)
        {
            correctSlots = eggPositionPos;
            emptySlots = eggPositionNeg;
        }
        else
        {
            correctSlots = eggPositionNeg;
            emptySlots = eggPositionPos;
        }

        foreach (var t in emptySlots)
        {
            if (slotToEgg[t] != null)
            {
                return false;
            }
        }

        if (CanSpawnAnEgg())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Cleaning clears every slot mapping and resets inactiveTime on the rooms returned by
    /// GetCurrentRoom.
    /// </summary>
    public override void OnClean(bool clean)
    {
        base.OnClean(clean);

        if (clean)
        {
            foreach (var eggSlot in allEggSlots)
            {
                slotToEgg[eggSlot] = null;
            }

            foreach (var room in GetCurrentRoom())
            {
                room.inactiveTime = 0f;
            }
        }
    }

    /// <summary>
    /// Picks the interact point on the side the player stands on, from the sign of the player's x
    /// in the door's local space. The NavMeshAgent is disabled so it does not move the player
    /// during the 0.2 second tweens, which place the player on that point at the player's own
    /// height and match its rotation.
    /// </summary>
    void StartPlayerAnimation()
    {
        if (transform.InverseTransformPoint(whoIsUsing.transform.position).x > 0)
        {
            currentplayerInteractPosition = playerInteractPositionPositive;
        }
        else
        {
            currentplayerInteractPosition = playerInteractPositionNegative;
        }

        agent = whoIsUsing.GetComponent<NavMeshAgent>();
        if (agent)
        {
            agent.enabled = false;
        }

        whoIsUsing.charAnimator.SetBool("isOpening", true);
        AudioManager.PlayOneShot("event:/06_Items/02_Spaceship_Structural_Items/01_Hatch/door_clunk_close_lever", transform.position);
        LeanTween.move(whoIsUsing.gameObject,
            new Vector3(currentplayerInteractPosition.position.x, whoIsUsing.transform.position.y,
                currentplayerInteractPosition.position.z), 0.2f);
        LeanTween.rotate(whoIsUsing.gameObject, currentplayerInteractPosition.eulerAngles, 0.2f);
    }

    /// <summary>
    /// Starts a cleanTimerMax (5 second) countdown that Update runs down while the door is dirty.
    /// </summary>
    public void ResetCleanTimer()
    {
        cleanTimer = cleanTimerMax;
        cleanTimerUp = false;
    }

    /// <summary>
    /// Resets the interaction timer, restores the animation and agent, and reports the module back
    /// in reach before clearing whoIsUsing, so whoIsUsing must still be set on entry.
    /// </summary>
    void EndPlayerAnimation()
    {
        timer = 0;
        blockPlayerInput = true;
        whoIsUsing.charAnimator.SetBool("isOpening", false);
        if (agent != null)
        {
            agent.enabled = true;
        }

        blockPlayerInput = false;
        whoIsUsing.ModuleInReach(this, true);
        whoIsUsing = null;
    }

    /// <summary>
    /// Makes this door the ship entrance: its only connected room becomes the generator's entrance
    /// room node, which is registered with the room and RoomManager, and the door is parented under
    /// the spaceship.
    /// </summary>
    [PunRPC]
    void InitializeEntranceDoor()
    {
        var shipRoomNode = Spaceship.Instance.generator.roomNodes.Find(obj => obj.isSpaceshipEntrance);
        var entranceRoom = shipRoomNode.transform.GetComponent<ShipRoom>();
        ConnectedRooms = new ShipRoom[] {entranceRoom};
        entranceRoom.isSpaceshipEntrance = true;
        entranceRoom.entranceDoor = this;
        RoomManager.Instance.entranceRoom = entranceRoom;

        transform.SetParent(Spaceship.Instance.transform);
    }


    /// <summary>
    /// A dirty door is never active; otherwise every connected room that has a core must have that
    /// core on. Null rooms, coreless rooms or no connected rooms do not block activation.
    /// </summary>
    bool CheckActivation()
    {
        if (isDirty)
        {
            return false;
        }
        
        if (connectedRooms != null)
        {
            foreach (var shipRoom in connectedRooms)
            {
                if (shipRoom != null && shipRoom.roomCore != null)
                {
                    if (!shipRoom.roomCore.isOn)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Arms the close preview that Update counts down.
    /// </summary>
    void StartCloseTimer()
    {
        previewTimer = GameValues.Instance.DoorClosePreviewDuration;
    }

    /// <summary>
    /// The keep-open duration depends on whether exactly one player is in the session.
    /// </summary>
    void ResetOpenTimer()
    {
        keepOpenTimer = MultiplayerManager.instance.playerCount == 1
            ? GameValues.Instance.DoorClosingTimeSingleplayer
            : GameValues.Instance.DoorClosingTimeMultiplayer;
    }

    /// <summary>
    /// The close sound plays on every client, but only the owner clears Opened and broadcasts
    /// CleanRPC with true.
    /// </summary>
    void CloseDoorManual()
    {
        AudioManager.PlayOneShot("event:/06_Items/02_Spaceship_Structural_Items/01_Hatch/door_close", transform.position);
        if (photonView.IsMine)
        {
            doorAnimator.SetBool("Opened", false);
            photonView.RPC(nameof(CleanRPC), RpcTarget.AllViaServer, true);
        }
    }

    IEnumerator DelayedPlay(string evnt, float delay)
    {
        yield return new WaitForSeconds(delay);
        AudioManager.PlayOneShot(evnt, transform.position);
    }

    /// <summary>
    /// On an open door, the hold time to close is set, and the door closes at once unless a preview
    /// countdown is running; the preview is then disabled, so pressing during a preview keeps the
    /// door open. On a closed door, the owner opens it, inactive connected rooms are woken and the
    /// open sound plays.
    /// </summary>
    public override void OnStartProcessing()
    {
        if (doorAnimator.GetBool("Opened"))
        {
            holdTimer = GameValues.Instance.DoorHoldTimeToClose;
            if (previewTimer <= 0)
            {
                CloseDoorManual();
            }

            previewTimer = -1;
        }
        else
        {
            holdTimer = GameValues.Instance.DoorHoldTimeToOpen;
            if (photonView.IsMine)
            {
                doorAnimator.SetBool("Opened", true);
            }

            foreach (var room in ConnectedRooms)
            {
                if (room.inactive)
                {
                    room.SetInactive(false);
                }
            }

            AudioManager.PlayOneShot("event:/06_Items/02_Spaceship_Structural_Items/01_Hatch/door_open", transform.position);
        }

        blockPlayerInput = true;
        timer = holdTimer + 1;
        StartPlayerAnimation();
    }

    /// <summary>
    /// Whether the interaction is cancelled or finished, the door gets a fresh keep-open countdown,
    /// chosen the same way as in ResetOpenTimer.
    /// </summary>
    public override void OnCancelProcessing(GrabObject input)
    {
        if (whoIsUsing != null)
        {
            EndPlayerAnimation();
        }

        keepOpenTimer = MultiplayerManager.instance.playerCount == 1
            ? GameValues.Instance.DoorClosingTimeSingleplayer
            : GameValues.Instance.DoorClosingTimeMultiplayer;
    }

    public override void OnFinishedProcessing(Character whoWasUsing)
    {
        EndPlayerAnimation();

        keepOpenTimer = MultiplayerManager.instance.playerCount == 1
            ? GameValues.Instance.DoorClosingTimeSingleplayer
            : GameValues.Instance.DoorClosingTimeMultiplayer;

        // Only the master client broadcasts CleanRPC after a completed interaction.
        if (PhotonNetwork.IsMasterClient)
        {
            photonView.RPC(nameof(CleanRPC), RpcTarget.AllViaServer, true);
        }
    }
}
