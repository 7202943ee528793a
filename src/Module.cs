/*
 * Keeps one workstation's state (stored item, processing timer, user, cooldown) and changes it
 * only through methods that also run as Photon RPCs. An item arrives through StoreItem or
 * SwapItem, FindRecipe picks its recipe, StartProcessing sets the timer, and Update counts it
 * down. FinishProcessing then consumes the input; on the master it spawns the product and stores
 * it through the StoreItem RPC. Subclasses override AddItem, RemoveItem and GetStoredItems to
 * change how many items are held. Awake and OnPlaced register the module with ModuleManager; Pack
 * unregisters it and frees its outlet.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

/// <summary>
/// A workstation: stores items, processes them against its recipes, can be used by a character,
/// needs room or outlet power, gets dirty. Every client runs the same state through RPCs; the
/// master spawns products.
/// </summary>
public class Module : Constructable
{
    /// <summary>
    /// What the module does with an item whose ObjectId equals input: process it for TimeToProcess
    /// seconds and, when output is set, replace it with output. A recipe with an empty input is the
    /// one used when the module processes with nothing stored.
    /// </summary>
    [System.Serializable]
    public class Recipe
    {
        /// <summary>
        /// Compared with GrabObject.ObjectId by exact string match. HasRecipe skips empty inputs,
        /// while FindRecipe with no item takes the first empty-input recipe.
        /// </summary>
        public string input;
        /// <summary>
        /// Spawned by its prefab name through PhotonNetwork.InstantiateSceneObject, so the name
        /// must resolve to a prefab Photon can instantiate.
        /// </summary>
        public GameObject output;
        /// <summary>
        /// A value of 0 or less leaves the process untimed (timedProcess false), so Update never
        /// finishes it.
        /// </summary>
        public float TimeToProcess;
    }

    // Grace between ActivateModule calls while a module is held (needsPlayerInputAllTime).
    const float HoldGrace = 0.2f;

    /// <summary>
    /// Defaults to the module's own transform in Awake. Stored items are parented here, and
    /// products spawn at its position and rotation.
    /// </summary>
    public Transform storeTransform;
    public Transform deliveryTransform;
    public Transform modelReference;
    public Animator animator;
    public List<Renderer> renderers = new List<Renderer>();
    [HideInInspector] public Transform thisTransform;
    [HideInInspector] public ActivationTrigger activationTrigger;
    [HideInInspector] public ModuleTooltipBalloon tooltipBalloon;

    /// <summary>
    /// Searched in list order, so when two recipes share an input, the first one wins.
    /// </summary>
    public List<Recipe> recipes = new List<Recipe>();
    [HideInInspector] public Recipe currentRecipe;
    /// <summary>Process time when no recipe applies; 0 or less processes until ended by hand.</summary>
    public float processTime;
    /// <summary>
    /// Loaded into cooldownTimer when processing finishes or is cancelled. ActivateModule starts
    /// nothing until the timer is 0 or below.
    /// </summary>
    public float cooldown;
    /// <summary>
    /// Scales how fast the timer drains. With TimeToProcess 6 and efficiency 2, processing ends
    /// after 3 seconds.
    /// </summary>
    public float efficiency = 1f;
    public float currEfficiency { get { return efficiency; } }

    public bool startProcessingOnStore;
    public bool startProcessingOnActivate;
    public bool needsPowerToInteract;
    public bool needPowerOutlet;
    public bool dontAllowSwap;
    public bool needsPlayerInputAllTime;
    public bool needsPlayerInputToFinish;
    public bool showRecipeHUD;
    public bool dropsStoredItemOnDeconstruct = true;

    [HideInInspector] public bool isShowingRecipeHUD;
    public bool IsHUDActive { get { return isShowingRecipeHUD; } }
    /// <summary>
    /// Kept within 0 to HUDEntryCount() - 1 by StepRecipe.
    /// </summary>
    protected int recipeIndex;

    [HideInInspector] public bool isProcessing;
    public bool IsProcessing { get { return isProcessing; } }
    [HideInInspector] public float timer;
    [HideInInspector] public bool canFinish;
    /// <summary>
    /// Fixed when processing starts: true only if the starting timer was above 0.
    /// </summary>
    bool timedProcess;
    float cooldownTimer;
    public bool cooldownAvailable { get { return cooldownTimer <= 0; } }

    [HideInInspector] public Character whoIsUsing;
    public Character WhoIsUsing { get { return whoIsUsing; } }
    [HideInInspector] public bool blockPlayerInput;
    public bool BlockPlayerInput { get { return blockPlayerInput; } set { blockPlayerInput = value; } }

    [HideInInspector] public GrabObject storedItem;
    public GrabObject StoredItem { get { return storedItem; } }
    public bool hasStoredItem { get { return storedItem != null; } }
    public virtual bool canStoreItem { get { return !hasStoredItem && !isProcessing && !IsDeconstructing && !isHologramMode; } }

    Character lastActivator;
    /// <summary>
    /// Starts above HoldGrace, so the first activation never counts as still holding.
    /// </summary>
    float heldTimer = HoldGrace + 1;
    /// <summary>
    /// Start and OnPlaced both call Initialize; this flag makes OnInitialize run once.
    /// </summary>
    bool initialized;

    /// <summary>
    /// Powered through its outlet's core when it has one, otherwise through its room's core; a
    /// room without a core counts as powered. Packed modules are never powered.
    /// </summary>
    public bool isPowered
    {
        get
        {
            // The outlet's core is checked before the room's core. A module on a powered room core
            // but plugged into an off outlet core therefore counts as unpowered.
            if (isHologramMode) return false;
            if (powerOutlet != null && powerOutlet.connectedEnergyCore != null) return powerOutlet.connectedEnergyCore.isOn;
            if (currentRoom != null && currentRoom.roomCore != null) return currentRoom.roomCore.isOn;
            return true;
        }
    }

    #region Hooks
    public virtual void OnInitialize() { }
    public virtual void OnStartProcessing() { }
    public virtual void OnProcessing(float timer) { }
    public virtual void OnFinishProcessing(GrabObject input) { }
    public virtual void OnFinishedProcessing(Character whoWasUsing) { }
    public virtual void OnCancelProcessing(GrabObject input) { }
    public virtual void OnProductCreated(GrabObject product) { }
    public virtual void OnStoreItem(GrabObject input, int playerPhotonViewId) { }
    public virtual void OnPickup(GrabObject storedItem) { }
    public virtual void OnModuleReached(Character player, bool enter) { }
    public virtual int Priority() { return 2; }

    public override void OnClean(bool clean)
    {
        ShowDirtBalloon(!clean);
    }
    #endregion

    /// <summary>
    /// A dirty module takes no work from a character until it is cleaned, and shows why. Doors
    /// are the exception: using one cleans it.
    /// </summary>
    bool RefusedForDirt()
    {
        // When it refuses, the dirt balloon is shown here, so callers only return.
        if (!isDirty || this is ModuleDoor) return false;
        ShowDirtBalloon(true);
        return true;
    }

    #region Lifecycle
    protected virtual void Awake()
    {
        thisTransform = transform;
        if (storeTransform == null) storeTransform = transform;
        if (animator == null) animator = GetComponentInChildren<Animator>();
        activationTrigger = GetComponentInChildren<ActivationTrigger>();

        FindCurrentRoom();
        RegisterModule();

        GameObject balloon = Instantiate(Resources.Load("TooltipBalloonHUD"), transform) as GameObject;
        if (balloon != null)
        {
            tooltipBalloon = balloon.GetComponent<ModuleTooltipBalloon>();
            tooltipBalloon.transform.localPosition = Vector3.zero;
        }
    }

    protected override void Start()
    {
        base.Start();
        // A packed (hologram) module waits for OnPlaced to initialize.
        if (!isHologramMode)
        {
            Initialize();
        }
    }

    void Initialize()
    {
        if (initialized) return;
        initialized = true;
        OnInitialize();
    }

    /// <summary>
    /// Advances processing by Time.deltaTime * currEfficiency (paused while a module that needs
    /// power is unpowered); the timer counts down from the process time and processing ends at 0.
    /// A held module (needsPlayerInputAllTime) is cancelled when its user lets go.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // The cooldown counts down before the pause check, so it keeps running while the game is
        // paused.
        if (cooldownTimer > 0) cooldownTimer -= Time.deltaTime;
        if (LoopManager.Instance && LoopManager.Instance.GamePaused) return;

        // Every ActivateModule call resets this to 0. If calls stop for more than 0.2 s, a held
        // module is cancelled on the next frame.
        heldTimer += Time.deltaTime;

        if (isProcessing)
        {
            // Applies only while a user is set, so processing that runs without a user is never
            // cancelled here.
            if (needsPlayerInputAllTime && whoIsUsing != null && heldTimer > HoldGrace)
            {
                CancelProcessing();
                return;
            }

            // Losing power pauses the countdown; it doesn't cancel processing.
            if (!needsPowerToInteract || isPowered)
            {
                timer -= Time.deltaTime * currEfficiency;
            }
            OnProcessing(timer);

            // isProcessing is checked again because the OnProcessing hook may have ended
            // processing.
            if (isProcessing && timedProcess && timer <= 0)
            {
                FinishProcessing();
            }
        }
    }

    void RegisterModule()
    {
        // Awake and OnPlaced both register, so this check keeps the module from being listed
        // twice.
        if (ModuleManager.Instance && !ModuleManager.Instance.Modules.Contains(this))
        {
            ModuleManager.Instance.Modules.Add(this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (ModuleManager.Instance)
        {
            ModuleManager.Instance.Modules.Remove(this);
        }
    }

    public override ShipRoom[] GetCurrentRoom()
    {
        // A door belongs to every room it connects, not just the room its position falls in.
        ModuleDoor door = this as ModuleDoor;
        if (door != null && door.ConnectedRooms != null)
        {
            return door.ConnectedRooms;
        }
        return base.GetCurrentRoom();
    }

    public override void Pack()
    {
        // Processing is cancelled before the stored items are dropped or destroyed, so
        // OnCancelProcessing still sees the stored item.
        if (isProcessing || whoIsUsing != null) CancelProcessing();
        if (isShowingRecipeHUD) HideRecipeHUD(false);
        if (dropsStoredItemOnDeconstruct) ExpurgeStoredItems();
        else DestroyStoredItems();
        HideAllBalloons();
        if (ModuleManager.Instance) ModuleManager.Instance.Modules.Remove(this);
        // Only a module that needs an outlet frees it here, so the outlet can be taken again by
        // whatever is placed next.
        if (needPowerOutlet && powerOutlet != null)
        {
            powerOutlet.isBeingUsed = false;
            powerOutlet = null;
        }
        base.Pack();
    }

    protected override void OnPlaced()
    {
        RegisterModule();
        if (needPowerOutlet) PlugIn();
        Initialize();
    }

    /// <summary>
    /// Takes a free outlet of its room on its own cell or a cell next to it.
    /// </summary>
    void PlugIn()
    {
        if (currentRoom == null || currentRoom.outlets == null) return;
        Cell cell = ConstructionGrid.WorldToGrid(transform.position);
        foreach (PowerOutlet outlet in currentRoom.outlets)
        {
            // Manhattan distance up to 1 covers the module's own cell and its four side
            // neighbours, not diagonals. A module at (3,2) takes an outlet at (4,2) (distance 1)
            // but not one at (4,3) (distance 2). The first free outlet in list order wins.
            if (outlet != null && !outlet.isBeingUsed && Mathf.Abs(outlet.gridPos.x - cell.x) + Mathf.Abs(outlet.gridPos.y - cell.y) <= 1)
            {
                powerOutlet = outlet;
                outlet.isBeingUsed = true;
                return;
            }
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }
    #endregion

    #region Processing
    public virtual bool HasRecipe(GrabObject item)
    {
        // Only non-empty inputs count, so an empty-input recipe never makes an item acceptable.
        return item != null && recipes.Exists(r => !string.IsNullOrEmpty(r.input) && r.input == item.ObjectId);
    }

    protected Recipe FindRecipe(GrabObject item)
    {
        if (item == null) return recipes.Find(r => string.IsNullOrEmpty(r.input));
        // Returns null for an item that no recipe names. StartProcessing then falls back to
        // processTime.
        return recipes.Find(r => r.input == item.ObjectId);
    }

    public void StartProcessing()
    {
        currentRecipe = FindRecipe(storedItem);
        // Example: a matching recipe with TimeToProcess 4 gives timer 4 (timed). No recipe and
        // processTime 0 gives timer 0, which runs untimed.
        timer = currentRecipe != null ? currentRecipe.TimeToProcess : processTime;
        timedProcess = timer > 0;
        isProcessing = true;
        canFinish = false;
        OnStartProcessing();
    }

    /// <summary>
    /// A recipe with an output consumes the stored input: the master spawns the product and stores
    /// it on every client, then both end hooks run and the input's owner destroys it.
    /// </summary>
    void FinishProcessing()
    {
        GrabObject input = storedItem;
        Character user = whoIsUsing;
        Recipe recipe = currentRecipe;
        // The input is consumed only when there is both an output and a stored input. An output
        // recipe with nothing stored still spawns a product.
        bool consumed = recipe != null && recipe.output != null && input != null;

        isProcessing = false;
        cooldownTimer = cooldown;

        if (recipe != null && recipe.output != null)
        {
            // The input is removed before the spawn. RpcTarget.All runs StoreItem at once on the
            // master, so the product then takes the freed slot.
            if (consumed) RemoveItem(input);
            if (PhotonNetwork.IsMasterClient)
            {
                GameObject go = PhotonNetwork.InstantiateSceneObject(recipe.output.name, storeTransform.position, storeTransform.rotation);
                GrabObject product = go.GetComponent<GrabObject>();
                photonView.RPC(nameof(StoreItem), RpcTarget.All, product.photonView.ViewID);
                OnProductCreated(product);
            }
        }

        OnFinishProcessing(input);
        OnFinishedProcessing(user);

        // Other clients only drop their reference; the owner's destroy removes the input
        // everywhere.
        if (consumed && input != null && input.photonView.IsMine)
        {
            PhotonNetwork.Destroy(input.gameObject);
        }
    }

    [PunRPC]
    public void CancelProcessing()
    {
        // Hiding the HUD clears whoIsUsing. A cancel while only the HUD was showing therefore
        // returns at the next check, without the cancel hook.
        if (isShowingRecipeHUD) HideRecipeHUD(false);
        if (!isProcessing && whoIsUsing == null) return;
        isProcessing = false;
        cooldownTimer = cooldown;
        OnCancelProcessing(storedItem);
    }

    /// <summary>
    /// Starts processing for the activating character. While processing, the user ends it when
    /// it needs input to finish; a held module only restarts after the button was let go.
    /// </summary>
    [PunRPC]
    public virtual void ActivateModule(int playerViewID)
    {
        Character player = FindCharacter(playerViewID);
        // A repeat press from the same character within HoldGrace counts as the button still being
        // held, not as a new start.
        bool stillHolding = needsPlayerInputAllTime && player == lastActivator && heldTimer <= HoldGrace;
        lastActivator = player;
        heldTimer = 0;

        if (isProcessing)
        {
            // An untimed or input-finished process ends only when its own user activates it again
            // after canFinish is set.
            if (needsPlayerInputToFinish && player == whoIsUsing && canFinish)
            {
                FinishProcessing();
            }
            return;
        }

        // The dirt check runs last, so the dirt balloon appears only when nothing else blocks the
        // start.
        if (stillHolding || !startProcessingOnActivate || !cooldownAvailable || isHologramMode || isConstructing || IsDeconstructing) return;
        if (needsPowerToInteract && !isPowered) return;
        if (InQuarantine && !canBeUsedWhileInQuarantine) return;
        if (RefusedForDirt()) return;

        whoIsUsing = player;
        StartProcessing();
    }
    #endregion

    #region Storage
    /// <summary>
    /// Takes the item out of its holder's hands (if any) and keeps it at storeTransform with
    /// physics off; a recipe match may start processing.
    /// </summary>
    [PunRPC]
    public void StoreItem(int itemViewID)
    {
        GrabObject item = FindItem(itemViewID);
        if (item == null) return;
        // The dirt check applies only to items handed in by a character. Products the master
        // stores arrive with no holder and are always accepted.
        if (item.whoIsGrabbing != null && RefusedForDirt()) return;

        Character holder = item.whoIsGrabbing;
        // -1 tells OnStoreItem that no player handed the item in.
        int playerViewId = holder != null ? holder.photonView.ViewID : -1;
        // The holder's hands are cleared only if they still point at this item.
        if (holder != null && holder.grabbing == item)
        {
            holder.grabbing = null;
        }
        item.whoIsGrabbing = null;
        item.whoIsGrabbingViewID = -1;

        item.whatIsStoring = this;
        item.whatIsStoringViewID = photonView.ViewID;
        item.RemovePhysics();
        item.transform.SetParent(storeTransform);
        // Items that define a stored pose keep it; all others sit exactly at storeTransform.
        item.transform.localPosition = item.overrideStored ? item.overrideStoredPosition : Vector3.zero;
        item.transform.localRotation = item.overrideStored ? item.overrideStoredRotation : Quaternion.identity;
        item.UpdateCurrentRoom();
        AddItem(item);

        currentRecipe = FindRecipe(item);
        OnStoreItem(item, playerViewId);

        // Processing starts on store only with a matching recipe. A stored product with no recipe
        // stays idle.
        if (startProcessingOnStore && currentRecipe != null && !isProcessing)
        {
            StartProcessing();
        }
    }

    [PunRPC]
    public void SwapItem(int characterViewID, int itemViewID)
    {
        Character character = FindCharacter(characterViewID);
        GrabObject incoming = FindItem(itemViewID);
        if (character == null || incoming == null) return;
        if (RefusedForDirt()) return;

        // The old item is released first so the slot is free for StoreItem; it is handed to the
        // character only after the new item is stored.
        GrabObject outgoing = storedItem;
        if (outgoing != null)
        {
            Release(outgoing);
            OnPickup(outgoing);
        }
        StoreItem(itemViewID);
        if (outgoing != null)
        {
            HandTo(outgoing, character);
        }
    }

    [PunRPC]
    public void PickItem(int characterViewID)
    {
        Character character = FindCharacter(characterViewID);
        if (character == null || storedItem == null) return;
        GiveItem(storedItem, character);
    }

    protected void GiveItem(GrabObject item, Character character)
    {
        Release(item);
        if (tooltipBalloon) tooltipBalloon.HideBalloon("Done");
        OnPickup(item);
        HandTo(item, character);
    }

    void HandTo(GrabObject item, Character character)
    {
        item.AttachToPlayer(character);
        item.whoIsGrabbingViewID = character.photonView.ViewID;
    }

    /// <summary>
    /// Drops every stored item on the floor in front of the module.
    /// </summary>
    public void ExpurgeStoredItems()
    {
        foreach (GrabObject item in GetStoredItems())
        {
            Release(item);
            item.Ungrab();
            // Each item is placed one unit along the module's forward axis, so several items end
            // up at the same spot.
            item.transform.position = transform.position + transform.forward;
        }
    }

    [PunRPC]
    public void DestroyStoredItems()
    {
        foreach (GrabObject item in GetStoredItems())
        {
            Release(item);
            // Only the item's owner issues the network destroy; the other clients just release it.
            if (item.photonView.IsMine)
            {
                PhotonNetwork.Destroy(item.gameObject);
            }
        }
    }

    void Release(GrabObject item)
    {
        RemoveItem(item);
        item.whatIsStoring = null;
        item.whatIsStoringViewID = -1;
        // The released item is set active again, whatever state storage left it in.
        item.gameObject.SetActive(true);
    }

    /// <summary>
    /// The base module holds one item: storing another replaces the reference without releasing the
    /// old one.
    /// </summary>
    protected virtual void AddItem(GrabObject item)
    {
        storedItem = item;
    }

    protected virtual void RemoveItem(GrabObject item)
    {
        if (storedItem == item) storedItem = null;
    }

    protected virtual List<GrabObject> GetStoredItems()
    {
        List<GrabObject> items = new List<GrabObject>();
        if (storedItem != null) items.Add(storedItem);
        return items;
    }
    #endregion

    #region Recipe HUD
    [PunRPC]
    public virtual void ShowRecipeHUD(int index, int playerViewID)
    {
        whoIsUsing = FindCharacter(playerViewID);
        recipeIndex = index;
        isShowingRecipeHUD = true;
    }

    [PunRPC]
    public virtual void HideRecipeHUD(bool confirmed)
    {
        isShowingRecipeHUD = false;
        blockPlayerInput = false;
        whoIsUsing = null;
    }

    protected virtual int HUDEntryCount() { return recipes.Count; }

    void StepRecipe(int step)
    {
        int count = HUDEntryCount();
        if (count <= 0) return;
        // C# % keeps the sign of the left operand, so count is added before the second %. For
        // count 3, index 0 and step -1: (-1 % 3 + 3) % 3 = 2.
        recipeIndex = ((recipeIndex + step) % count + count) % count;
    }

    [PunRPC] public void ShowNextRecipe() { StepRecipe(1); }
    [PunRPC] public void ShowPreviousRecipe() { StepRecipe(-1); }
    /// <summary>
    /// In this class, categories step through the same entries as recipes.
    /// </summary>
    [PunRPC] public void ShowNextRecipeCategory() { StepRecipe(1); }
    [PunRPC] public void ShowPreviousRecipeCategory() { StepRecipe(-1); }
    #endregion

    #region Balloons and highlight
    public void ShowDirtBalloon(bool show)
    {
        if (tooltipBalloon == null) return;
        if (show) tooltipBalloon.ShowBalloon("Dirty");
        else tooltipBalloon.HideBalloon("Dirty");
    }

    public void HideAllBalloons()
    {
        if (tooltipBalloon) tooltipBalloon.HideBalloon(string.Empty);
    }

    public void Highlight(bool active)
    {
        Highlight(active, null);
    }
    #endregion

    protected GrabObject FindItem(int viewID)
    {
        PhotonView view = PhotonView.Find(viewID);
        // Returns null when the view isn't found, or when it has no GrabObject.
        return view ? view.GetComponent<GrabObject>() : null;
    }
}
