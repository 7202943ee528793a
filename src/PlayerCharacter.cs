/*
 * Runs a networked player avatar. The owning client reads Rewired input each frame and turns the
 * axes into move and look vectors plus one-frame action flags. ProcessInput sends those flags
 * through a priority chain covering the shop, grabbing, the dog, the Floomba and modules, and
 * nearly every effect is carried out by a Photon RPC. On each physics step, the owner's velocity
 * gets acceleration and friction and then drives the rigidbody. Remote copies only animate from
 * their change in position and receive the dead, passed-out, sleeping and interacting flags
 * through OnPhotonSerializeView. OnPhotonInstantiate handles setup: it unpacks the player data,
 * registers the character and colours its identification UI.
 */
using Rewired;
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using SelvoVik.OutOfSpace;
using Rewired.ControllerExtensions;
using Photon.Pun;
using FMODUnity;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(PlayerStats))]
public class PlayerCharacter : Character, IPunObservable, IPunInstantiateMagicCallback
{
    /// <summary>
    /// Taken from instantiation data on the owner and set to 0 on remote copies. It indexes
    /// lightColorDualshock and keys the stats tracking.
    /// </summary>
    [BoxGroup("Player", true, false, 0)] public int playerIDLocal;
    /// <summary>
    /// Position of this character in MultiplayerManager.playerCharacters when it was added, so the
    /// first spawned character gets 0.
    /// </summary>
    [BoxGroup("Player", true, false, 0)] public int playerID;
    /// <summary>
    /// Seconds copied into interactionCooldownTimer by StartGlobalCooldown.
    /// </summary>
    public float globalInteractionCooldown;


    /// <summary>
    /// Start sets dashTimer equal to dashCooldown, so this reads false until dashTimer is lowered
    /// below the cooldown.
    /// </summary>
    public bool isDashing
    {
        get
        {
            return dashTimer < dashCooldown;
        }
    }

    public Rewired.Controller LastActiveController
    {
        get
        {
            return lastActiveController;
        }
    }

    /// <summary>
    /// When this is false, Update turns the NavMeshAgent back on and ProcessInput remembers
    /// moduleInReach as lastModule. When it is true, ProcessInput points constructableInReach back
    /// at lastModule.
    /// </summary>
    public bool stillBusy
    {
        get
        {
            return charAnimator.GetBool("isOpening") || charAnimator.GetBool("isSleepingFloor") || charAnimator.GetBool("isSleepingArmchair")
                || charAnimator.GetBool("isSleepingBed") || charAnimator.GetBool("isSleepingCouch") || charAnimator.GetBool("isRecycling")
                || charAnimator.GetBool("isHungry") || charAnimator.GetBool("isPetting") || charAnimator.GetBool("isBiking") || isInteractingWithModule;
        }
    }

    /// <summary>
    /// ProcessMovement adds acceleration and removes friction at these per-second rates, scaled by
    /// the fixed time step.
    /// </summary>
    [BoxGroup("Movement", true, false, 0)] public float acceleration;
    [BoxGroup("Movement", true, false, 0)] public float friction;
    [BoxGroup("Movement", true, false, 0)] public float moveSpeedWhileUsingItem;

    [BoxGroup("Dash", true, false, 0)] public float dashSpeed;
    [BoxGroup("Dash", true, false, 0)] public float dashCooldown;

    /// <summary>
    /// IdentifyPlayer indexes this list and playerIdColors by playerData.ColorId, so both need an
    /// entry for every colour id in use.
    /// </summary>
    [BoxGroup("Player ID", true, false, 0)] public List<Material> playerIdMaterials;
    [BoxGroup("Player ID", true, false, 0)] public List<Renderer> playerIdRenderers;
    [BoxGroup("Player ID", true, false, 0)] public Text playerIdLabel;
    [BoxGroup("Player ID", true, false, 0)] public Renderer playerIdArrow;
    [BoxGroup("Player ID", true, false, 0)] public List<Color> playerIdColors;
    [BoxGroup("Player ID", true, false, 0)] public Renderer playerIdHUD;
    /// <summary>
    /// Indexed by playerIDLocal when the first joystick has the DualShock4Extension.
    /// </summary>
    [BoxGroup("Player ID", true, false, 0)] public List<Color> lightColorDualshock;
    /// <summary>
    /// Awake collects every direct child whose name does not contain "Character" into playerHeads.
    /// A head is shown only when its GameObject name exactly matches playerData.HeadId.
    /// </summary>
    [BoxGroup("Player ID", true, false, 0)][SerializeField] Transform headsParent;
    List<GameObject> playerHeads;

    /// <summary>
    /// Null on remote copies, which makes Update skip input for them.
    /// </summary>
    [HideInInspector] public Rewired.Player rewiredPlayer;
    public PlayerData playerData;

    /// <summary>
    /// World-space velocity in units per second. ProcessMovement integrates it, ProcessAnimation
    /// reads it on the owner, and the use-item direction is scaled by it.
    /// </summary>
    public Vector3 velocity;
    protected Rigidbody rigidbody;
    protected float dashTimer;
    public Cell lastDirtGridWalked;

    /// <summary>
    /// Both vectors are clamped to length 1 and turned 45 degrees about Y by GetFixedDirection.
    /// </summary>
    protected Vector3 moveVector, lookVector;
    protected bool inputBack, inputInteractPressed, inputInteract, inputDash, inputNavigateRight, inputNavigateLeft,
        inputNextCategory, inputPreviousCategory, inputDeconstructPressed, inputDeconstructStart,
        inputDeconstructStop, inputInfo, inputInfoPressed, inputUse, inputUseDown, inputShop, inputPing;

    /// <summary>
    /// Counts down in ProcessInput and is reset to 0.7 s after each ping, which limits pings to one
    /// per 0.7 s.
    /// </summary>
    protected float pingTimer;

    /// <summary>
    /// The input samples from one frame and two frames ago. GetFixedDirection updates them through
    /// ref parameters.
    /// </summary>
    private Vector3 lastMoveInput = Vector3.zero;
    private Vector3 oldestMoveInput = Vector3.zero;
    private Vector3 lastLookInput = Vector3.zero;
    private Vector3 oldestLookInput = Vector3.zero;

    /// <summary>
    /// Counts down on the owner and is clamped to exactly 0. While it is positive, an interact
    /// press is swallowed before any grab or module branch runs.
    /// </summary>
    private float interactionCooldownTimer;

    public bool InQuarantine;
    private float quarantineTimer;

    public bool isPetting;

    protected bool useMouse = false;
    protected Controller lastActiveController;

    /// <summary>
    /// Set when an item is grabbed or picked from a module. Until it is cleared, only a Fruit can
    /// be used, and the next frame without the use button held sends StopUse and clears it.
    /// </summary>
    protected bool justGrabbed;
    public GameObject bubbleCamera;
    public ParticleSystem debuffEffect;
    public bool changedHead;

    /// <summary>
    /// timer gates the sweep in Update that ungrabs other objects, and count spaces out remote
    /// animation updates.
    /// </summary>
    private float timer;
    private int count;
    private FMODUnity.StudioListener listener;
    private Renderer[] renderers;

    public bool IsOutside = true;

    /// <summary>
    /// dashTimer starts equal to dashCooldown so that isDashing reads false at spawn.
    /// </summary>
    public override void Start()
    {
        base.Start();
        listener = GetComponent<FMODUnity.StudioListener>();
        rigidbody = GetComponent<Rigidbody>();
        dashTimer = dashCooldown;
    }

    /// <summary>
    /// Caches the renderers under the animator so the quarantine calls can recolour them, and
    /// builds playerHeads, which IdentifyPlayer and ChangeHead depend on.
    /// </summary>
    private void Awake()
    {
        renderers = charAnimator.GetComponentsInChildren<Renderer>();
        playerHeads = new List<GameObject>();
        foreach (Transform child in headsParent) {
            if (!child.name.Contains("Character")) {
                playerHeads.Add(child.gameObject);
            }
        }
    }

    private void OnEnable()
    {
        // Photon delivers callbacks to this object only while it is enabled, so deactivating it in
        // Die also stops them.
        PhotonNetwork.AddCallbackTarget(this);
    }

    private void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    /// <summary>
    /// The last module reached while not busy. ProcessInput uses it to cancel processing when the
    /// player passes out or sleeps, and to hold the deconstruction target during busy animations.
    /// </summary>
    Module lastModule;

    /// <summary>
    /// Started after the quarantine timer runs out: it waits 2 s and then clears quarantine on all
    /// clients.
    /// </summary>
    private IEnumerator RemoveQuarantine() {
        yield return new WaitForSeconds(2f);
        photonView.RPC("SetQuarantine", RpcTarget.AllViaServer, false);
    }

    public override void Update() {
        // The sleep-cloud particles stop once more than 1 s of match time has passed since the
        // last hit in OnTriggerStay.
        if (LoopManager.Instance.matchTime - lastHitTime > 1f) {
            debuffEffect.Stop();
        }
        // timer resets only when a sweep runs while grabbing. When the player is not grabbing, the
        // sweep is checked every frame once the timer passes 1 s, and it runs on the first frame
        // the player grabs something.
        if (timer > 1f) {

            if (grabbing) {
                // Detaches every GrabObject under this player except the one held, so only one
                // object stays attached.
                GrabObject[] grabObjects = transform.GetComponentsInChildren<GrabObject>();
                foreach (GrabObject item in grabObjects) {
                    if (item != grabbing) {
                        item.Ungrab();
                    }
                }
                timer = 0f;
            }
        }
        else {
            timer += Time.deltaTime;
        }
        if (photonView.IsMine) {
            // A timer of exactly 0 is idle. If a countdown crosses below zero (for example 0.01 -
            // 0.016 = -0.006), the next frame resets it to 0, broadcasts material progress 0 and
            // starts RemoveQuarantine, so that sequence runs once.
            if (quarantineTimer > 0f) {
                quarantineTimer -= Time.deltaTime;
            }
            else if (quarantineTimer < 0f) {

                quarantineTimer = 0f;

                photonView.RPC("SetQuarantineMaterial", RpcTarget.AllViaServer, 0f);
                StartCoroutine(RemoveQuarantine());
            }
            if (!stillBusy) {
                // Turns the NavMeshAgent back on whenever none of the busy animations or a module
                // interaction is active.
                GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
            }
            if (!listener.isActiveAndEnabled) {
                // Tries FMOD listener indices 1 through 7 and takes the first one with no listener
                // registered. If every index is taken, the listener stays off and the check
                // repeats next frame.
                for (int i = 1; i < 8; i++) {
                    if (!FMODUnity.RuntimeManager.HasListener[i]) {
                        listener.ListenerNumber = i;
                        listener.enabled = true;
                        break;
                    }
                }
            }

            // The same countdown and clamp as the quarantine timer. Ending at exactly 0 matters
            // because StartGlobalCooldown only arms at 0.
            if (interactionCooldownTimer > 0f)
            {
                interactionCooldownTimer -= Time.deltaTime;
            }
            else if (interactionCooldownTimer < 0f)
            {
                interactionCooldownTimer = 0f;
            }
        }

        // Input runs only on the owner, while the game is neither paused nor soft-paused, the
        // character is alive and a Rewired player is assigned.
        if (!LoopManager.Instance.GamePaused && !LoopManager.Instance.gameSoftPaused && !dead && photonView.IsMine)
        {
            if (rewiredPlayer != null)
            {
                GetInput();
                ProcessInput();
            }
        }

        // The base Update runs after this frame's input has been processed.
        base.Update();
    }

    /// <summary>
    /// The owner moves and animates on every physics step. Remote copies animate on every fifth
    /// step: count goes 0 to 4 with the test false each time, then passes 4 &gt; 3, resets to 0 and
    /// animates.
    /// </summary>
    public override void FixedUpdate() {
        base.FixedUpdate();
        if (!LoopManager.Instance.GamePaused) {
            if (photonView.IsMine) {
                ProcessMovement();
                ProcessAnimation();
            }
            else {
                if (count++ > 3) {
                    count = 0;
                    ProcessAnimation();

                }
            }
        }
    }

    /// <summary>
    /// Returns the clamped input rotated 45 degrees about Y and then shifts the history along with
    /// the raw input. If the stick comes back to zero right after the last two samples pointed
    /// opposite ways on x or z, it returns the older sample instead. For example, oldest (1,0,0),
    /// last (-0.5,0,0) and input zero give (1,0,0) before rotation, so the bounce of the stick past
    /// centre does not flip the facing.
    /// </summary>
    private Vector3 GetFixedDirection(Vector3 input, ref Vector3 oldest, ref Vector3 last)
    {
        Vector3 r;
        if (input == Vector3.zero && last != Vector3.zero && oldest != Vector3.zero)
        {
            if ((last.x > 0 && oldest.x < 0) || (last.x < 0 && oldest.x > 0) || (last.z < 0 && oldest.z > 0) || (last.z > 0 && oldest.z < 0))
            {
                r = Vector3.ClampMagnitude(oldest, 1);
            }
            else
            {
                r = Vector3.ClampMagnitude(input, 1);
            }
        }
        else
        {
            r = Vector3.ClampMagnitude(input, 1);
        }

        // Turning by 45 degrees about Y maps stick forward (0,0,1) to roughly (0.707,0,0.707).
        r = Quaternion.Euler(0, 45, 0) * r;

        oldest = last;
        last = input;
        return r;
    }

    private void GetInput()
    {
        // Loads DebugOptions from Resources on every call. When NoJoystick is set, the joysticks
        // are removed from this Rewired player.
        if (Resources.Load<DebugOptions>("DebugOptions").NoJoystick) {
            rewiredPlayer.controllers.Joysticks.Clear();
        }

        Vector3 moveInput;
        // While stunned, the horizontal move axis is inverted but the vertical one is not. Both
        // look axes are inverted below.
        moveInput.x = stunned ? -rewiredPlayer.GetAxis(0) : rewiredPlayer.GetAxis(0);
        moveInput.y = 0;
        moveInput.z = rewiredPlayer.GetAxis(1);

        // Each axis has its own 0.3 dead zone, so (0.25, 0, 0.8) becomes (0, 0, 0.8).
        if (Mathf.Abs(moveInput.x) < 0.3f) { moveInput.x = 0; }
        if (Mathf.Abs(moveInput.z) < 0.3f) { moveInput.z = 0; }

        moveVector = GetFixedDirection(moveInput, ref oldestMoveInput, ref lastMoveInput);

        lastActiveController = rewiredPlayer.controllers.GetLastActiveController();
        if (lastActiveController != null)
        {
            // With no active controller, or a keyboard or mouse, useMouse is true. ProcessMovement
            // then ignores lookVector and faces the move direction.
            useMouse = lastActiveController.type == ControllerType.Keyboard || lastActiveController.type == ControllerType.Mouse;
        }
        else
        {
            useMouse = true;
        }

        Vector3 lookInput;
        lookInput.x = stunned ? -rewiredPlayer.GetAxis(27) : rewiredPlayer.GetAxis(27);
        lookInput.y = 0;
        lookInput.z = stunned ? -rewiredPlayer.GetAxis(28) : rewiredPlayer.GetAxis(28);

        if (Mathf.Abs(lookInput.x) < 0.3f) { lookInput.x = 0; }
        if (Mathf.Abs(lookInput.z) < 0.3f) { lookInput.z = 0; }

        lookVector = GetFixedDirection(lookInput, ref oldestLookInput, ref lastLookInput);

        // inputInteractPressed stays true while the button is held. inputInteract is true only on
        // the frame it goes down.
        inputInteractPressed = rewiredPlayer.GetButton(3);
        inputInteract = rewiredPlayer.GetButtonDown(3);
        inputBack = rewiredPlayer.GetButtonDown(9);
        inputDash = rewiredPlayer.GetButtonDown(4);

        // The same action id also sets inputBack through GetButtonDown. These short-press states
        // only drive deconstruction.
        inputDeconstructStart = rewiredPlayer.GetButtonShortPressDown(9);
        inputDeconstructStop = rewiredPlayer.GetButtonShortPressUp(9);
        inputDeconstructPressed = rewiredPlayer.GetButtonShortPress(9);

        inputInfo = rewiredPlayer.GetButtonDown(12);
        inputInfoPressed = rewiredPlayer.GetButton(12);

        inputNavigateRight = rewiredPlayer.GetButtonDown(10);
        inputNavigateLeft = rewiredPlayer.GetButtonDown(11);
        inputNextCategory = rewiredPlayer.GetButtonDown(15);
        inputPreviousCategory = rewiredPlayer.GetButtonDown(16);

        inputShop = rewiredPlayer.GetButtonDown(21);

        inputUse = rewiredPlayer.GetButton(13);
        inputUseDown = rewiredPlayer.GetButtonDown(13);

        inputPing = rewiredPlayer.GetButton(22);
    }

    /// <summary>
    /// Arms only when the timer is exactly 0, so calls during a running cooldown do not extend it.
    /// </summary>
    private void StartGlobalCooldown()
    {
        if (interactionCooldownTimer == 0)
        {
            interactionCooldownTimer = globalInteractionCooldown;
        }
    }

    /// <summary>
    /// Each frame it closes 10% of the gap to the dog until within 1.6 units, then backs off by 10%
    /// per frame until at least 1.4 units, so it usually stops between the two. A gap of 3 becomes
    /// 2.7 and then 2.43. It then turns to face the dog using yaw only, tells the dog by RPC and
    /// holds the petting state for 3.5 s, which blocks input and movement.
    /// </summary>
    private IEnumerator PetTheDog(Dog dog) {
        while (Vector3.Distance(transform.position, dog.transform.position) > 1.6f) {
            transform.position += (dog.transform.position - transform.position) * 0.1f;
            yield return 1;
        }
        while (Vector3.Distance(transform.position, dog.transform.position) < 1.4f) {
            transform.position -= (dog.transform.position - transform.position) * 0.1f;
            yield return 1;
        }
        transform.LookAt(dog.transform);
        Vector3 euler = new Vector3(0f, transform.rotation.eulerAngles.y, 0f);
        
        transform.rotation = Quaternion.Euler(euler);
        dog.photonView.RPC("WhosTheGoodBoy", RpcTarget.AllViaServer, transform.position);
        isPetting = true;
        charAnimator.SetBool("isPetting", true);
        yield return new WaitForSeconds(3.5f);
        charAnimator.SetBool("isPetting", false);
        isPetting = false;
    }

    /// <summary>
    /// The order of branches sets priority. The ping is handled first, then the shop, the
    /// interaction cooldown, grabbing, the dog, the Floomba, modules and finally the held item. At
    /// most one branch acts per frame, and ProcessInfo runs after it unless something returned
    /// early.
    /// </summary>
    private void ProcessInput() {
        // Passing out or sleeping cancels processing on the module this player was using and skips
        // all further input.
        if (isPassedOut || isSleeping) {
            if (lastModule != null && lastModule.WhoIsUsing == this) {
                lastModule.photonView.RPC("CancelProcessing", RpcTarget.All);
            }
            
            return;
        }

        if (moduleInReach != null && !stillBusy) {
            lastModule = moduleInReach;
        }
        else if (stillBusy) {
            constructableInReach = lastModule;
        }
        if (isPetting)
            return;

        // The ping timer only counts down while ProcessInput gets this far, and pings are blocked
        // while this player is using the shop.
        pingTimer -= Time.deltaTime;
        if (inputPing && ShopManager.Instance.whoIsUsingPhotonId != photonView.ViewID && pingTimer <= 0f)
        {
            photonView.RPC("CreatePing", RpcTarget.All, photonView.ViewID);
            pingTimer = 0.7f;
        }

        // A plain interact press on a quarantined constructable that cannot be used in quarantine
        // ends input handling for the frame, ProcessInfo included.
        if (!inputPing && !inputShop && !inputBack && inputInteract && constructableInReach && constructableInReach.InQuarantine && !constructableInReach.canBeUsedWhileInQuarantine)
            return;

        if (inputShop)
        {
            if (ShopManager.Instance.beingUsed)
            {
                if (ShopManager.Instance.whoIsUsing == this)
                {
                    ShopManager.Instance.photonView.RPC("HideRecipeHUD", RpcTarget.All);
                }
            }
            else
            {
                // Opens the shop for this player, passing a random integer along with the view id,
                // and stops the player by zeroing velocity.
                ShopManager.Instance.photonView.RPC("ShowRecipeHUD", RpcTarget.All, photonView.ViewID, UnityEngine.Random.Range(0, int.MaxValue));
                velocity = Vector3.zero;
            }
        }
        else if (ShopManager.Instance.beingUsed && ShopManager.Instance.whoIsUsing == this)
        {
            // While this player owns the shop, each input maps to one shop RPC, first match wins,
            // and nothing else in the chain runs.
            if (inputInteract)
            {
                ShopManager.Instance.photonView.RPC("CheckItemPurchase", RpcTarget.AllViaServer);
            }
            else if (inputUseDown)
            {
                ShopManager.Instance.photonView.RPC("ChangeSkin", RpcTarget.AllViaServer);
            }
            else if (inputNextCategory)
            {
                ShopManager.Instance.photonView.RPC("ShowNextRecipeCategory", RpcTarget.All);
            }
            else if (inputPreviousCategory)
            {
                ShopManager.Instance.photonView.RPC("ShowPreviousRecipeCategory", RpcTarget.All);
            }
            else if (inputNavigateRight)
            {
                ShopManager.Instance.photonView.RPC("ShowNextRecipe", RpcTarget.All);
            }
            else if (inputNavigateLeft)
            {
                ShopManager.Instance.photonView.RPC("ShowPreviousRecipe", RpcTarget.All);
            }
            else if (inputBack)
            {
                ShopManager.Instance.photonView.RPC("HideRecipeHUD", RpcTarget.All);
            }
        }

        else if (interactionCooldownTimer > 0f && inputInteract)
        {
            // An interact press during the cooldown is used up here and only logged, so it cannot
            // fall through to a grab or a module.
            print(interactionCooldownTimer);
        }

        // Pick grabObject
        else if (!isInteractingWithModule &&
            !isGrabbing &&
            objectInReach != null &&
            !objectInReach.isBeingGrabbed &&
            inputInteract &&
            !stunned &&
            !objectInReach.IsBeingStored
               ) {
            // Arms the cooldown, asks all clients to attach the object through the server, counts
            // the grab for stats and sets justGrabbed so the grabbing press does not also start
            // using the item.
            StartGlobalCooldown();
            objectInReach.photonView.RPC("Grab", RpcTarget.AllViaServer, photonView.ViewID);
            Singleton<PlayerStatsManager>.Instance.UpdateTracking(playerIDLocal, StatType.ItemsGrabbed, 1);
            justGrabbed = true;
            UpdateGrabbingAnimation();
        }
        //Pet the dog
        else if (!isGrabbing && dogInReach != null && inputInteract && dogInReach.outlineHighlight) {
            StartCoroutine(PetTheDog(dogInReach));
        }
        //Take from or give to the Floomba
        else if (!isGrabbing && characterInReach && characterInReach is Floomba && characterInReach.isGrabbing && characterInReach.outlineHighlight && inputInteract)
        {
            // Takes the Floomba's item, but only while this player's hands are empty and the
            // Floomba is holding something and highlighted.
            TakeItem(characterInReach);
        }
        else
        if ((moduleInReach && !inputUse) || isInteractingWithModule) {
            // Entered with a module in reach and the use button up, or while already interacting
            // with one. A module on cooldown swallows the input.
            if (!moduleInReach.cooldownAvailable) {
                // Do nothing, wait for cooldown
            }
            else if (isGrabbing) {
                // Releasing the use button stops an in-progress use. A module action can only
                // start on a later frame once isBeingUsed is false.
                if (!inputUse) {
                    if (grabbing.isBeingUsed || justGrabbed) {
                        grabbing.photonView.RPC("StopUse", RpcTarget.AllViaServer);
                    }
                    if (justGrabbed) {
                        justGrabbed = false;
                    }
                }
                if (grabbing.isBeingUsed)
                    return;

                // Offers the held item to the module. isInteractingWithModule stays true only for
                // input-blocking modules already used by this player or showing the recipe HUD,
                // and it is cleared if a powered outlet is needed but missing.
                if (inputInteract && moduleInReach.HasRecipe(grabbing) && !moduleInReach.IsDeconstructing && moduleInReach.isActiveAndEnabled) {
                    StartGlobalCooldown();
                    isInteractingWithModule = moduleInReach.BlockPlayerInput && (moduleInReach.WhoIsUsing == this || moduleInReach.showRecipeHUD);
                    if (moduleInReach.needsPowerToInteract && moduleInReach.needPowerOutlet && inputInteract && !moduleInReach.isPowered) {
                        isInteractingWithModule = false;
                    }
                    else if (!moduleInReach.dontAllowSwap &&  moduleInReach.hasStoredItem && !moduleInReach.IsProcessing && !moduleInReach.isShowingRecipeHUD) {
                        // Swaps the held item with the stored one when the module allows swapping,
                        // is idle and has no recipe HUD open.
                        moduleInReach.photonView.RPC("SwapItem", RpcTarget.AllViaServer, photonView.ViewID, grabbing.photonView.ViewID);
                    }
                    else if (moduleInReach is ModuleRefrigerator) {
                        // The refrigerator accepts the item only if no one else is using it.
                        // Otherwise the interaction flag is dropped.
                        if ((moduleInReach.WhoIsUsing == null || moduleInReach.WhoIsUsing == this) && moduleInReach.canStoreItem)
                            moduleInReach.photonView.RPC("StoreItem", RpcTarget.AllViaServer, grabbing.photonView.ViewID);
                        else
                            isInteractingWithModule = false;
                    }
                    else if (moduleInReach.canStoreItem)
                        moduleInReach.photonView.RPC("StoreItem", RpcTarget.AllViaServer, grabbing.photonView.ViewID);

                    UpdateGrabbingAnimation();
                }
                else if (inputInteract && moduleInReach is ModuleDoor) {
                    // Carrying an item into a door activates the door without blocking input and
                    // drops the item.
                    StartGlobalCooldown();
                    moduleInReach.BlockPlayerInput = false;
                    moduleInReach.photonView.RPC("ActivateModule", RpcTarget.AllViaServer, photonView.ViewID);
                    isInteractingWithModule = false;
                    DropItem();
                }
                else if (inputBack) {
                    // Back passes the item to a character in reach whose hands are free and who is
                    // not using a module, and otherwise drops it.
                    if (characterInReach != null && !characterInReach.isGrabbing && !characterInReach.IsInteractingWithModule)
                        GiveItem(characterInReach);
                    else
                        DropItem();
                }
                else if (inputInteract && characterInReach != null && characterInReach.outlineHighlight && !characterInReach.isGrabbing && !characterInReach.IsInteractingWithModule)
                    GiveItem(characterInReach);
            }
            else {
                // With empty hands, the player counts as interacting only when the module blocks
                // input and records this player as its user. Movement animation is zeroed to
                // match.
                isInteractingWithModule = moduleInReach.BlockPlayerInput && moduleInReach.WhoIsUsing == this;
                if (isInteractingWithModule) {
                    charAnimator.SetBool("isMoving", false);
                    charAnimator.SetFloat("movementSpeed", 0);
                }

                // An interact press on an unpowered module that needs an outlet does nothing. The
                // empty branch stops the later branches from running.
                if (moduleInReach.needsPowerToInteract && moduleInReach.needPowerOutlet && inputInteract && !moduleInReach.isPowered) {

                }
                else if (moduleInReach.needsPlayerInputAllTime && inputInteractPressed && !moduleInReach.IsDeconstructing) {
                    // Hold-to-use modules get ActivateModule on every frame the interact button is
                    // held.
                    StartGlobalCooldown();
                    moduleInReach.photonView.RPC("ActivateModule", RpcTarget.AllViaServer, photonView.ViewID);
                }
                else if (inputInteract) {
                    // The refrigerator toggles its HUD. A first press shows it and blocks input,
                    // and a second press hands control back and activates the module.
                    if (moduleInReach is ModuleRefrigerator && moduleInReach.hasStoredItem) {
                        if (moduleInReach.WhoIsUsing == null || moduleInReach.WhoIsUsing == this) {
                            StartGlobalCooldown();
                            if(moduleInReach.IsHUDActive)
                            {
                                moduleInReach.BlockPlayerInput = false;
                                moduleInReach.photonView.RPC("ActivateModule", RpcTarget.AllViaServer, photonView.ViewID);
                                isInteractingWithModule = false;
                            }
                            else
                            {
                                moduleInReach.photonView.RPC("ShowRecipeHUD", RpcTarget.AllViaServer, 0, photonView.ViewID);
                                moduleInReach.BlockPlayerInput = true;
                            }
                        }
                    }
                    else if (!moduleInReach.IsProcessing && moduleInReach.hasStoredItem && !moduleInReach.isShowingRecipeHUD) {
                        // Takes a finished stored item and sets justGrabbed, just as picking from
                        // the floor does.
                        StartGlobalCooldown();
                        moduleInReach.photonView.RPC("PickItem", RpcTarget.AllViaServer, photonView.ViewID);
                        justGrabbed = true;
                    }
                    else if (!moduleInReach.IsDeconstructing) {
                        // Activation is allowed if the module is idle, or if it is processing but
                        // waits for player input to finish.
                        if (!moduleInReach.IsProcessing || moduleInReach.needsPlayerInputToFinish) {
                            StartGlobalCooldown();
                            moduleInReach.photonView.RPC("ActivateModule", RpcTarget.AllViaServer, photonView.ViewID);
                        }
                    }
                }
                else if (moduleInReach.needsPlayerInputToFinish && inputBack) {
                    // Back on a refrigerator this player may use closes its HUD. For other users
                    // it finishes processing instead.
                    if (moduleInReach is ModuleRefrigerator) {
                        if (moduleInReach.WhoIsUsing == null || moduleInReach.WhoIsUsing == this) {
                            moduleInReach.photonView.RPC("HideRecipeHUD", RpcTarget.All, false);
                            moduleInReach.BlockPlayerInput = false;
                        }
                        else if (moduleInReach.IsProcessing) {
                            moduleInReach.photonView.RPC("ActivateModule", RpcTarget.AllViaServer, photonView.ViewID);
                        }
                    }
                    else if (moduleInReach.IsProcessing) {
                        moduleInReach.photonView.RPC("ActivateModule", RpcTarget.AllViaServer, photonView.ViewID);
                    }
                           
                    
                }
                else if (inputBack && moduleInReach.showRecipeHUD) {
                    // Back while the recipe HUD is shown releases the module and takes its item.
                    StartGlobalCooldown();
                    moduleInReach.BlockPlayerInput = false;
                    moduleInReach.photonView.RPC("PickItem", RpcTarget.AllViaServer, photonView.ViewID);
                    isInteractingWithModule = false;
                }
                else if (moduleInReach.needsPlayerInputAllTime && !inputInteract) {
                    // Releasing the button on a hold-to-use module ends the interaction.
                    isInteractingWithModule = false;
                }

                // Category and recipe navigation reach the module only while this player owns its
                // recipe HUD and input is blocked.
                if(moduleInReach != null && moduleInReach.showRecipeHUD && moduleInReach.BlockPlayerInput && moduleInReach.WhoIsUsing && moduleInReach.WhoIsUsing ==this)
                {
                    if(inputNextCategory)
                    {
                        moduleInReach.photonView.RPC("ShowNextRecipeCategory", RpcTarget.All);
                    }
                    else if (inputPreviousCategory)
                    {
                        moduleInReach.photonView.RPC("ShowPreviousRecipeCategory", RpcTarget.All);
                    }
                    else if(inputNavigateRight)
                    {
                        moduleInReach.photonView.RPC("ShowNextRecipe", RpcTarget.All);
                    }
                    else if(inputNavigateLeft)
                    {
                        moduleInReach.photonView.RPC("ShowPreviousRecipe", RpcTarget.All);
                    }
                }

                if (constructableInReach != null) {
                    // Deconstruction starts on a short press if the target is not quarantined and
                    // no one is deconstructing it. A module that is processing is excluded unless
                    // it is a ModuleHorta.
                    if (inputDeconstructStart && !constructableInReach.InQuarantine && constructableInReach.WhoIsDeconstructing == null) {
                       if(!(constructableInReach is Module) || constructableInReach is ModuleHorta || !(constructableInReach as Module).IsProcessing)
                        {
                            StartGlobalCooldown();
                            constructableInReach.photonView.RPC("Deconstruct", RpcTarget.AllViaServer, true, photonView.ViewID);
                        }
                        
                    }
                    // Holding the short press on a target that is not being deconstructed drops
                    // the target.
                    if (inputDeconstructPressed && !constructableInReach.IsDeconstructing) {
                        constructableInReach = null;
                    }
                    if (inputDeconstructStop) {
                        constructableInReach.photonView.RPC("Deconstruct", RpcTarget.AllViaServer, false, photonView.ViewID);
                    }
                }
            }
        }

        else if (isGrabbing) {
            if (inputBack && !grabbing.isBeingUsed) {
                if (characterInReach != null && !characterInReach.isGrabbing && !characterInReach.IsInteractingWithModule)
                    GiveItem(characterInReach);
                else
                    DropItem();
            }
            else if (inputInteract && characterInReach != null && characterInReach.outlineHighlight && !characterInReach.isGrabbing && !characterInReach.IsInteractingWithModule)
                GiveItem(characterInReach);
            else if ((inputUse || autoPress) && !(justGrabbed && !(grabbing is Fruit))
             && !grabbing.isBeingUsed && (!grabbing.useStamina || (grabbing.useStamina 
                && playerStamina.CanIncreaseFatigue(1)))) {
                // The use direction is the facing scaled by 1 plus the speed ratio. At velocity 2
                // and moveSpeed 4 it is 1.5 times forward, so moving increases the strength. Use
                // waits for justGrabbed to clear unless the item is a Fruit, and stamina items
                // need room for one more fatigue.
                Vector3 velocityDir = transform.forward * (1 + (velocity.magnitude / moveSpeed));
                grabbing.photonView.RPC("StartUse", RpcTarget.AllViaServer, velocityDir);
            }
            else if ((!inputUse && !autoPress) || (grabbing.useStamina && !playerStamina.CanIncreaseFatigue(1))) {

                // Running out of stamina ends the use just as releasing the button does.
                if (grabbing.isBeingUsed || justGrabbed) {
                    grabbing.photonView.RPC("StopUse", RpcTarget.AllViaServer);
                }
                if (justGrabbed) {
                    justGrabbed = false;
                }
            }
        }

        ProcessInfo();
    }

    /// <summary>
    /// Shows at most one info window per press. The order is a non-door module first, then the held
    /// item (a ConstructionBox shows the furniture it builds), then an object in reach, then any
    /// module, which covers doors.
    /// </summary>
    private void ProcessInfo() {
        if (inputInfo) {
            if (moduleInReach && !(moduleInReach is ModuleDoor))
            {
                Singleton<SelvoVik.OutOfSpace.UI.UIManager>.Instance.ShowInfo("Furniture-" + moduleInReach.ObjectId, true);
            }
            else if (grabbing)
            {
                if (grabbing is ConstructionBox) {
                    Singleton<SelvoVik.OutOfSpace.UI.UIManager>.Instance.ShowInfo("Furniture-" + (grabbing as ConstructionBox).constructable.ObjectId, true);
                }
                else if (grabbing.ShowInfoWindow) {
                    Singleton<SelvoVik.OutOfSpace.UI.UIManager>.Instance.ShowInfo("Object-" + grabbing.ObjectId, true);
                }
            }
            else if (objectInReach)
            {
                if(objectInReach.ShowInfoWindow)
                {
                    Singleton<SelvoVik.OutOfSpace.UI.UIManager>.Instance.ShowInfo("Object-" + objectInReach.ObjectId, true);
                }
            }
            else if(moduleInReach)
            {
                Singleton<SelvoVik.OutOfSpace.UI.UIManager>.Instance.ShowInfo("Furniture-" + moduleInReach.ObjectId, true);
            }
        }

        // The stamina UI is shown on every frame the info button is held.
        if(inputInfoPressed)
        {
            playerStamina.ShowUI(true);
        }

    }

    private void ProcessMovement() {
        // Movement and rotation stop entirely while interacting, petting, showering, sleeping,
        // passed out or using the shop. Velocity is kept and resumes afterwards.
        if (!isInteractingWithModule && !isPetting && !isShowering && !isSleeping && !isPassedOut && !(ShopManager.Instance.beingUsed && ShopManager.Instance.whoIsUsing == this)) {
            // With a controller, a non-zero look vector sets the facing. Otherwise the player
            // faces the move direction, and with no input the rotation is left as it is.
            if (lookVector.magnitude > 0 && !useMouse) {
                rigidbody.MoveRotation(Quaternion.LookRotation(lookVector));
            }
            else if (moveVector.magnitude > 0) {
                rigidbody.MoveRotation(Quaternion.LookRotation(moveVector));
            }

            if(ChallengeManager.Instance.isOn)
            {
                // Challenge subscribers get this player before moveSpeed is read below.
                if (ChallengeManager.Instance.PlayerSpeed != null && ChallengeManager.Instance.PlayerSpeed.GetInvocationList().Length > 0) ChallengeManager.Instance.PlayerSpeed(this);
            }

            // The target speed scales with stick deflection. With moveSpeed 5 and a stick
            // magnitude of 0.6, it is 3.
            float targetSpeed = moveSpeed * moveVector.magnitude;

            // Acceleration is added only while the current speed is at or below the target, and
            // the result is capped at the target.
            if (velocity.magnitude <= targetSpeed) {
                velocity = Vector3.ClampMagnitude(velocity + moveVector * acceleration * Time.fixedDeltaTime, targetSpeed);
            }

            // Friction then removes friction*dt from the speed and never goes below zero. With
            // friction 20 and dt 0.02, a speed of 3 drops to 2.6 on that step.
            velocity = Vector3.ClampMagnitude(velocity, Mathf.Max(0, velocity.magnitude - friction * Time.fixedDeltaTime));

            rigidbody.MovePosition(transform.position + velocity * Time.fixedDeltaTime);
        }
    }

    Vector3 lastPosition;
    protected void ProcessAnimation() {
        // Remote peers get speed from their change in position. They run this every fifth physics
        // step, so multiplying by 10 converts movement over five steps to units per second at the
        // default 0.02 s step, which keeps it comparable with the owner's velocity.
        Vector3 realVelocity = transform.position - lastPosition;
        float speed;

        if (photonView.IsMine) {
            realVelocity = velocity;
            speed =  realVelocity.magnitude;
        }
        else {
            speed = realVelocity.magnitude * 10;
        }
        

        // The animator speed is biased up by 0.25 and capped at 1. A speed of 2 with moveSpeed 4
        // gives 0.75.
        if (speed > 0) {
            charAnimator.SetBool("isMoving", true);
            charAnimator.SetFloat("movementSpeed", Mathf.Min(speed / moveSpeed + 0.25f, 1));
        }
        else {
            charAnimator.SetBool("isMoving", false);
            charAnimator.SetFloat("movementSpeed", 0);
        }

        UpdateGrabbingAnimation();
        // Saved after the update so the next remote call measures movement since this one.
        lastPosition = transform.position;
    }

    [PunRPC]
    public void SetQuarantineMaterial(float progress) {

        if (InQuarantine) {
            progress = 1;
        }

        Spray.SetQuarantineMaterial(renderers, progress);
    }

    [PunRPC]
    public void SetQuarantine(bool value) {
        Spray.SetQuarantineImmunity(renderers, value);
        if (value) {
            quarantineTimer = GameValues.Instance.SprayPlayersQuarantineTime;
        }

        InQuarantine = value;
    }

    /// <summary>
    /// The owner releases its held item for everyone. Then every client running this plays the
    /// death sound and animation and counts the faint for stats. After 0.3 s the owner spawns the
    /// dead-body object, and the character is deactivated on each client.
    /// </summary>
    public override IEnumerator Die() {
        dead = true;
        if (photonView.IsMine) {
            if (grabbing) {
                grabbing.photonView.RPC("Ungrab", RpcTarget.AllViaServer);
            }
        }

        AudioManager.PlayOneShot(deathSFX, transform.position);
        charAnimator.SetBool("isDead", true);

        Singleton<PlayerStatsManager>.Instance.UpdateTracking(playerIDLocal, StatType.TimesFainted, 1);

        yield return new WaitForSeconds(0.30f);

        if (photonView.IsMine) {
            // Passes this view id in the instantiation data of the spawned body.
            PhotonNetwork.Instantiate("GrabObject_PlayerDead", transform.position, transform.rotation, 0, new object[] { this.photonView.ViewID });
            // Rumble is on unless the rumble preference is set to 0 or lower, and an absent key
            // counts as 1.
            if (PlayerPrefs.GetInt("rumble", 1) > 0) {
                rewiredPlayer.SetVibration(0, 1, 0.2f);
            }

            GetComponent<PlayerFeedback>().Reset();
        }
        // Adds tension on every client that runs Die, not only on the owner.
        LoopManager.Instance.AddTensionLevel(GameValues.Instance.playerFallsHungerDirtTension);

        gameObject.SetActive(false);

    }

    [PunRPC]
    private void PlayerDie() {
        if (isGrabbing) {
            grabbing.Ungrab();
        }
        StartCoroutine(Die());
    }

    /// <summary>
    /// Puts the rigidbody to sleep while paused, and OnResumeGame wakes it again.
    /// </summary>
    private void OnPauseGame() {
        rigidbody.Sleep();
    }

    private void OnResumeGame() {
        rigidbody.WakeUp();
    }

    /// <summary>
    /// Shows only the head whose object name equals headId. If nothing matches, every head is
    /// hidden.
    /// </summary>
    public void ChangeHead(string headId) {
        changedHead = true;
        playerData.HeadId = headId;
        foreach (var item in playerHeads) {
            item.SetActive(item.name.Equals(playerData.HeadId));
        }
    }

    public void SetIndentificationActive(bool active) {
        playerIdLabel.gameObject.SetActive(active);
        playerIdArrow.gameObject.SetActive(active);
    }


    /// <summary>
    /// Colours the identifying renderers, label and arrow by ColorId. The local label shows the
    /// controller number counted from 1 (ControllerId 0 gives "P1"), and a remote label shows the
    /// nickname.
    /// </summary>
    void IdentifyPlayer() {
        foreach (Renderer r in playerIdRenderers) {
            r.material = playerIdMaterials[playerData.ColorId];
        }
        playerIdLabel.color = playerIdColors[playerData.ColorId];
        
        playerIdArrow.material.color = playerIdColors[playerData.ColorId];

        if(photonView.IsMine) {
            playerIdLabel.text = "P" + (playerData.ControllerId + 1);
        }
        else {
            playerIdLabel.text = playerData.Nickname;
        }

        foreach (var item in playerHeads) {
            item.SetActive(item.name.Equals(playerData.HeadId));
        }

        // Lights the first joystick's light bar in this local player's colour, provided it has the
        // DualShock4Extension.
        if (photonView.IsMine && rewiredPlayer.controllers.joystickCount > 0) {
            DualShock4Extension dualShock4 = rewiredPlayer.controllers.Joysticks[0].GetExtension<DualShock4Extension>();

            if (dualShock4 != null) {
                dualShock4.SetLightColor(lightColorDualshock[playerIDLocal]);
            }
        }

    }

    /// <summary>
    /// Bumping a transferable GrabObject owned by someone else moves ownership of all its child
    /// PhotonViews to this player's owner. A GrabObject not owned here has its spin zeroed.
    /// </summary>
    void OnCollisionEnter(Collision other) {
        if (other.gameObject.tag == "GrabObject") {
            GrabObject grabObject = other.gameObject.GetComponent<GrabObject>();
            if (grabObject && grabObject.canTransferOwnership && grabObject.photonView.Owner != this.photonView.Owner) {
                PhotonView[] views = other.gameObject.GetComponentsInChildren<PhotonView>();

                foreach (var item in views) {
                    item.TransferOwnership(photonView.Owner);
                }
            }

            if (grabObject && !grabObject.photonView.IsMine) {
                grabObject.GetComponentInChildren<Rigidbody>().angularVelocity = Vector3.zero;
            }
        }
    }

    private float lastHitTime;

    private void OnTriggerStay(Collider other) {
        // A sleep cloud counts only in the player's current room while awake, and at most once per
        // 0.1 s of match time. Each hit adds 8 fatigue and shows the fatigue UI for 2 s.
        if (other.gameObject.CompareTag("Cloud") && !isSleeping && LoopManager.Instance.matchTime - lastHitTime > 0.1f && other.GetComponent<SleepCloud>().room == GetCurrentRoom()) {
            if (!debuffEffect.isPlaying) {
                debuffEffect.Play();
            }
            lastHitTime = LoopManager.Instance.matchTime;
            playerStamina.UpdateFatigue(8, false, false);
            playerStamina.ShowFatigueUI(2f);
        }
    }

    /// <summary>
    /// Instantiation data slot 0 holds the PlayerData for every client, and slot 1 holds the local
    /// player index, which is read only on the owner.
    /// </summary>
    public void OnPhotonInstantiate(PhotonMessageInfo info) {
        object[] data = photonView.InstantiationData;

        playerData = (PlayerData)data[0];

        MultiplayerManager.instance.playerCharacters.Add(this);
        playerID = MultiplayerManager.instance.playerCharacters.Count - 1;

        // Every copy, local or remote, joins the camera target group with weight 1.
        CameraManager.Instance.targetGroup.AddMember(transform, 1f, 0f);

        if (photonView.IsMine) {
            playerIDLocal = (int)data[1];
            rewiredPlayer = ReInput.players.GetPlayer(playerData.ControllerId);
            MultiplayerManager.instance.localPlayerCharacters.Add(this);
        }
        else {
            playerIDLocal = 0;
            rewiredPlayer = null;
        }

        // The event receives playerIDLocal, which is 0 for every remote character.
        if (MultiplayerManager.instance.OnPlayerAdded != null)
            MultiplayerManager.instance.OnPlayerAdded(playerIDLocal);

        IdentifyPlayer();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        // The owner writes four flags and remote copies read them back in the same order. Changing
        // one side without the other misaligns the stream.
        if (stream.IsWriting) {
            stream.SendNext(dead);
            stream.SendNext(isPassedOut);
            stream.SendNext(isSleeping);
            stream.SendNext(isInteractingWithModule);
        }
        else {
            dead = (bool)stream.ReceiveNext();
            isPassedOut = (bool)stream.ReceiveNext();
            isSleeping = (bool)stream.ReceiveNext();
            isInteractingWithModule = (bool)stream.ReceiveNext();
        }
    }
}
