/*
 * Turns a scene object into a networked item that players can pick up, carry, drop and store. The
 * Grab RPC checks the object and the player, then AttachToPlayer parents the item to a bone or to
 * the grab trigger, turns off its physics and network transform sync, and hands over ownership.
 * The Ungrab RPC runs DetachFromPlayer, which reverses those steps. Each unpaused frame, Update
 * re-pins the held or stored pose, counts down shelf life while the item lies on the floor, and
 * spoils it at zero. Items that leave the height band are sent through the lost-in-space routine,
 * which returns them near the nearest living player.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelvoVik.OutOfSpace.UI;
using Photon;
using Photon.Pun;
using Photon.Realtime;
using Sirenix.OdinInspector;
using System.Linq;
using BehaviorDesigner.Runtime;

/// <summary>
/// A pickup shared over Photon. The grab and storage links are plain references here, and the
/// matching view IDs are filled in by the RPCs.
/// </summary>
public class GrabObject : MonoBehaviourPun, IPunObservable
{
    [SerializeField] string objectId;
    public string ObjectId { get { return objectId; }set { objectId = value; } }
    public ObjectType ObjectType;

    [BoxGroup("Usage")] public float shelfLife;
    [BoxGroup("Usage")] public GameObject spoilObjectPrefab;
    [HideInInspector] public Module whatIsStoring;
    [HideInInspector] public int whatIsStoringViewID;
    [BoxGroup("Usage")] public bool dirtsFloor;

    [BoxGroup("Animation")] public string boneName;
    [BoxGroup("Animation")] public Vector3 bonePosition;
    [BoxGroup("Animation")] public Quaternion boneRotation;

    [BoxGroup("Stored Position and Rotation")] public bool overrideStored;
    [BoxGroup("Stored Position and Rotation")] public Vector3 overrideStoredPosition;
    [BoxGroup("Stored Position and Rotation")] public Quaternion overrideStoredRotation;

    [SerializeField, FoldoutGroup("Audio"), FMODUnity.EventRef] string startSFX, pickUpSFX, dropSFX, placeSFX;

    public Character whoIsGrabbing;
    public Vector3 faintedPlayerPosition;
    public int whoIsGrabbingViewID;

    protected bool canBeGrabbed = true;
    public bool canTransferOwnership = true;
    public bool CanBeGrabbed => !IsNotOnTheFloor && !blockGrab;

    [SerializeField] bool showInfoWindow = true;
    public bool ShowInfoWindow { get {  return showInfoWindow; } set { showInfoWindow = value; } }

    [HideInInspector] public ModuleTooltipBalloon tooltipBalloon;

    /// <summary>
    /// Looks up the component on every access instead of caching it, so it follows AddPhysics
    /// adding the Rigidbody and RemovePhysics destroying it.
    /// </summary>
    protected Rigidbody rbody { get { return GetComponent<Rigidbody>(); } }
    public bool isBeingGrabbed { get { return whoIsGrabbing != null; } }
    public bool IsBeingStored { get { return whatIsStoring != null; } }
    public bool IsNotOnTheFloor => IsBeingStored || isBeingGrabbed;

    float shelfLifeTimer;

    public string DropSFX { get { return dropSFX; } }
    public string PlaceSFX { get { return placeSFX; } }

    public enum Priorities { Broom, Bucket, Enemy, Fruit, Spray, Battery, Box, Other, Roomba }
    public enum GrabMode { None, Closest, Priority }
    /// <summary>
    /// Static, so one mode is shared by every grab object.
    /// </summary>
    public static GrabMode grabMode = GrabMode.Priority;
    /// <summary>
    /// Returns the enum ordinal, so the default Other is 7. Subclasses override it, as
    /// GrabObjectEnemy does with Enemy (2).
    /// </summary>
    public virtual int grabPriority { get { return (int)Priorities.Other; } }

    [HideInInspector] public bool isBeingUsed;
    protected float usageTimer = 0;
    protected float targetHighlight, timerHighlight;
    protected bool outlineHighlight;
    protected int highlightCounter;
    protected HighlightingSystem.Highlighter highlighter;
    public bool blockGrab;
    public bool useStamina;
    public bool isLostInSpace;

    GameObject spoilEffect;

    protected virtual void OnGrab() { }
    protected virtual void OnUngrab() { }

    public virtual void Start()
    {
        ResetShelfTime();

        highlighter = GetComponent<HighlightingSystem.Highlighter>();
        AddPhysics();

        AudioManager.PlayOneShot(startSFX, transform.position);
        UpdateCurrentRoom();

        // The balloon is created as a child of the item, centred on it and hidden, and Update
        // later turns it to face the camera.
        tooltipBalloon = (Instantiate(Resources.Load("TooltipBalloonHUD"), transform) as GameObject).GetComponent<ModuleTooltipBalloon>();
        tooltipBalloon.transform.localPosition = Vector3.zero;
        tooltipBalloon.canvas.SetActive(false);
    }

    void OnEnable()
    {
        // Captured on each enable so that Update has a scale to restore.
        originalScale = transform.localScale;
        PhotonNetwork.AddCallbackTarget(this);
    }

    void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    public Vector3 originalScale;

    public virtual void Update()
    {
        // Guards against a captured scale of zero, such as one recorded while the object was
        // shrunk to zero, so items can't stay invisible for good.
        if (originalScale == Vector3.zero)
        {
            originalScale = Vector3.one;
        }
        // While lost in space the routine tweens the scale to zero and back, so the reset is
        // skipped to let the tween run.
        if (!isLostInSpace)
        {
            // Only magnitudes are compared, so a scale of the same length on other axes is kept.
            // Only the owner resets it, and the network then carries the change.
            if (transform.localScale.magnitude != originalScale.magnitude && photonView.IsMine)
            {
                transform.localScale = originalScale;
            }
        }

        if (!LoopManager.Instance.GamePaused)
        {
            if (isBeingGrabbed || whatIsStoring != null)
            {
                // This runs every frame while the item is held or stored. The hasPhysics guard in
                // the base class turns repeat calls into no-ops.
                RemovePhysics();
            }

            if (transform.parent != null && !isBeingGrabbed && !IsBeingStored)
            {
                // The item is parented but nobody holds or stores it, so Ungrab is broadcast and
                // every client detaches. The RPC is sent each frame for as long as that state
                // lasts.
                photonView.RPC("Ungrab", RpcTarget.All);
            }

            if (isBeingGrabbed)
            {
                if (!string.IsNullOrEmpty(boneName))
                {
                    // A Floomba holder gets the item snapped to its origin with default rotation,
                    // ignoring the configured bone pose.
                    if (whoIsGrabbing is Floomba)
                    {
                        transform.localRotation = default(Quaternion);
                        transform.localPosition = Vector3.zero;
                    }
                    else
                    if (transform.localPosition != bonePosition || transform.localRotation != boneRotation)
                    {
                        transform.localRotation = boneRotation;
                        transform.localPosition = bonePosition;
                    }
                }
                else
                {
                    // With no bone name the item sits half a unit in front of the grab trigger it
                    // was parented to.
                    transform.localPosition = Vector3.zero + Vector3.forward / 2;
                }
            }

            // Stored items sit at the storage origin and keep only their yaw. Energy cores are
            // exempt and keep their own pose.
            if (IsBeingStored && !(whatIsStoring is ModuleEnergyCore))
            {
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.Euler(0, transform.localRotation.eulerAngles.y, 0);
            }

            if (!isBeingGrabbed)
            {
                // Shelf life only counts down on the floor. It is frozen while stored and skipped
                // while the storage is processing, though the flies check still runs in storage.
                if (whatIsStoring == null || !whatIsStoring.IsProcessing)
                {
                    if (!IsBeingStored) shelfLifeTimer -= Time.deltaTime;
                    // Flies appear once fewer than 5 seconds remain. For example, with shelfLife
                    // 30 they appear after 25 seconds on the floor. They are removed once the
                    // timer is above 5 again, as it is after the ResetShelfTime call in
                    // DetachFromPlayer.
                    if (spoilEffect == null && shelfLifeTimer < 5 && shelfLife > 0)
                    {
                        spoilEffect = Instantiate(Resources.Load<GameObject>("FX_FliesParticle"), Vector3.zero, Quaternion.identity, transform);
                        spoilEffect.transform.localPosition = Vector3.zero;
                    }
                    else if(spoilEffect != null && shelfLifeTimer > 5)
                    {
                        Destroy(spoilEffect);
                        spoilEffect = null;
                    }
                    // A shelfLife of 0 or less turns spoiling off entirely.
                    if (shelfLife > 0 && shelfLifeTimer < 0)
                    {
                        if (spoilEffect != null) Destroy(spoilEffect);
                        Spoil();
                    }
                }
            }

            if (tooltipBalloon)
            {
                // The balloon copies the virtual camera's forward direction so its text faces the
                // screen.
                tooltipBalloon.transform.rotation = Quaternion.LookRotation(CameraManager.Instance.virtualCamera.transform.forward, Vector3.up);
            }

            // The timer stops counting once it goes below zero, so it settles at a small negative
            // value.
            if (usageTimer >= 0)
            {
                usageTimer -= Time.deltaTime;
            }

            UpdateHighlight();
        }
        // This check runs even while the game is paused. Items outside the height band from -5 to
        // 3.3 are lost only if they are more than 10 units from the delivery point, which spares
        // items that are spawning there.
        if (transform.position.y < -5 || transform.position.y > 3.3f)
        {
            if (!isLostInSpace && Vector3.Distance(ShopManager.Instance.deliveryTransform.position, transform.position) > 10)
            {
                LostInSpace(true);
            }
        }
    }

    [PunRPC]
    public virtual void StartUse(Vector3 direction, PhotonMessageInfo info)
    {
        isBeingUsed = true;
    }

    [PunRPC]
    public virtual void StopUse(PhotonMessageInfo info)
    {
        if (isBeingUsed)
        {
            isBeingUsed = false;
        }
    }

    /// <summary>
    /// Returns null when no view has that ID or when the view's object has no Character.
    /// </summary>
    public Character GrabbingPlayer(int playerViewID)
    {
        Character player = null;
        PhotonView view = PhotonView.Find(playerViewID);
        if (view)
        {
            player = view.gameObject.GetComponent<Character>();
        }
        return player;
    }

    /// <summary>
    /// Every client runs these checks and returns silently on failure. An enemy whose Vulnerable
    /// activeTime is 0.5 or more can't be grabbed, and a passed-out player may grab only Fruit.
    /// </summary>
    [PunRPC]
    public void Grab(int playerViewID)
    {
        if (!canBeGrabbed) return;
        if (isBeingGrabbed) return;
        if (!isActiveAndEnabled) return;
        if(this is GrabObjectEnemy)
        {
            if((this as GrabObjectEnemy).enemy.Vulnerable.activeTime >= 0.5f)
            return;
        }

        Character player = GrabbingPlayer(playerViewID);
        if (!player) return;
        if (player.grabbing) return;
        if (player.IsInteractingWithModule) return;
        if (player.isSleeping) return;
        if (player.isPassedOut && this is not Fruit) return;
        if(player.isShowering) return;

        // Grabs from more than 6 units away are refused, and the player's own client resets its
        // grab trigger so it can try again.
        if (Vector3.Distance(player.transform.position, transform.position) > 6)
        {
            if(player.photonView.IsMine) player.grabTrigger.Reset();
            return;
        }

        AudioManager.PlayOneShot(pickUpSFX, transform.position);
        AttachToPlayer(player);

        // The ID is recorded after attaching, and Ungrab sets it back to -1.
        whoIsGrabbingViewID = playerViewID;

    }

    /// <summary>
    /// Resolves the view ID and does nothing if no Character is found.
    /// </summary>
    public void AttachToPlayer(int playerViewID)
    {
        Character player = GrabbingPlayer(playerViewID);
        if (player)
        {
            AttachToPlayer(player);
        }
    }


    public void AttachToPlayer(Character player)
    {
        // The holder is set before the player's current item is released, so that release clears
        // only the old item's link.
        whoIsGrabbing = player;
        if (whoIsGrabbing.grabbing)
        {
            whoIsGrabbing.grabbing.Ungrab();
        }
        player.grabbing = this;

        // Network transform sync is turned off on this object and its children so that synced
        // positions don't fight the local parenting.
        PhotonTransformView[] photonTransformView = GetComponentsInChildren<PhotonTransformView>();

        foreach (PhotonTransformView ptv in photonTransformView)
        {
            ptv.enabled = false;
        }

        RemovePhysics();

        Transform bone = player.transform.Find(boneName);
        if (bone == null)
        {
            transform.parent = player.grabTrigger.transform;
            transform.localRotation = Quaternion.Euler(0, 0, 0);
            transform.localPosition = Vector3.zero;
        }
        else
        {
            transform.parent = bone;
            transform.localRotation = boneRotation;
            transform.localPosition = bonePosition;
        }
        ResetShelfTime();
        highlightCounter = 0;
        Highlight(false);

        if (showInfoWindow)
        {
            // The info key for a construction box is built from the furniture it contains. The
            // second argument is true when that key is missing from the unlocked shop data.
            if (this is ConstructionBox)
            {
                string id = "Furniture-" + (this as ConstructionBox).constructable.ObjectId;
                Singleton<SelvoVik.OutOfSpace.UI.UIManager>.Instance.ShowInfo(id, ShopManager.Instance.UnlockedShopData.Find(c => c.ItemID == id) == null);
            }
            else
            {
                Singleton<SelvoVik.OutOfSpace.UI.UIManager>.Instance.ShowInfo("Object-" + objectId, false);
            }
        }

        // Ownership moves only for player characters whose owner differs from this item's owner.
        // It moves for every PhotonView in the hierarchy so that the new holder drives them all.
        if(canTransferOwnership && player is PlayerCharacter)
        if (player.photonView.Owner != photonView.Owner)
        {
            PhotonView[] photonViews = GetComponentsInChildren<PhotonView>();

            foreach (PhotonView ph in photonViews)
            {
                ph.TransferOwnership(player.photonView.Owner);
            }
        }

        // Subclass hooks run last, after parenting, physics removal and the ownership transfer.
        OnGrab();
    }

    [PunRPC]
    public void Ungrab()
    {
        // Called with an empty message info because StopUse reads only isBeingUsed.
        StopUse(new PhotonMessageInfo());
        DetachFromPlayer();

        // -1 marks that no player holds the item and nothing stores it.
        whoIsGrabbingViewID = -1;
        whatIsStoringViewID = -1;
    }

    public void DetachFromPlayer()
    {
        // Sync is re-enabled only on components on this GameObject itself, and physics comes back
        // before unparenting.
        PhotonTransformView transformView = GetComponent<PhotonTransformView>();
        if (transformView != null) transformView.enabled = true;
        PhotonTransformViewClassic transformViewClassic = GetComponent<PhotonTransformViewClassic>();
        if (transformViewClassic != null) transformViewClassic.enabled = true;

        AddPhysics();
        transform.parent = null;

        if (whoIsGrabbing)
        {
            if (this is Broom)
            {
                // A broom moves halfway toward its holder. For example, a holder at (0,0,0) and a
                // broom at (2,0,0) give pos (-1,0,0), so the broom ends at (1,0,0).
                Vector3 pos = (whoIsGrabbing.transform.position - transform.position) / 2;
                transform.position += pos;
            }
            else
            {
                transform.position = whoIsGrabbing.transform.position;
            }
            // Clears the holder's grab and reach references and un-highlights what they pointed
            // to, then resets the grab trigger for the next pickup.
            whoIsGrabbing.grabbing = null;
            if (whoIsGrabbing.constructableInReach)
            {
                whoIsGrabbing.constructableInReach.Highlight(false, whoIsGrabbing);
            }
            whoIsGrabbing.constructableInReach = null;
            if (whoIsGrabbing.objectInReach)
            {
                whoIsGrabbing.objectInReach.Highlight(false);
            }
            whoIsGrabbing.objectInReach = null;
            whoIsGrabbing.grabTrigger.Reset();
        }

        UpdateCurrentRoom();

        // Keeps the holder's last position and falls back to zero when nobody held the item. It is
        // taken before whoIsGrabbing is cleared.
        faintedPlayerPosition = whoIsGrabbing ? whoIsGrabbing.transform.position : Vector3.zero;
        whoIsGrabbing = null;
        whatIsStoring = null;
        // Dropping restarts shelf life, so food that was carried gets its full time back on the
        // floor.
        ResetShelfTime();

        OnUngrab();
    }

    /// <summary>
    /// Keeps the last room that held the item. It falls back to the entrance room only if the item
    /// has never been inside one.
    /// </summary>
    public void UpdateCurrentRoom()
    {
        ShipRoom room = RoomManager.Instance.GetRoomThatContains(transform.position);

        if (room != null)
        {
            roomWhenLastDroppedOrStored = room;
        }

        if(roomWhenLastDroppedOrStored == null)
        {
            roomWhenLastDroppedOrStored = RoomManager.Instance.entranceRoom;
        }
    }

    [PunRPC]
    public virtual void AddPhysics()
    {
        // hasPhysics starts as null, so the first AddPhysics or RemovePhysics call always runs.
        // After that, repeated calls of the same kind return at once.
        if (hasPhysics != null && hasPhysics == true) return;

        hasPhysics = true;

        Collider[] colliders = GetComponentsInChildren<Collider>();
        // Only solid colliders are switched, and trigger volumes stay active.
        foreach (Collider c in colliders) if(!c.isTrigger) c.enabled = true;

        if (!rbody)
        {
            gameObject.AddComponent<Rigidbody>();
        }

        if (rbody != null)
        {
            // Heavy, high-drag settings keep dropped items from sliding or being shoved far.
            rbody.drag = 10;
            rbody.angularDrag = 1;
            rbody.mass = 200;
        }

    }
    [PunRPC]
    public virtual void RemovePhysics(bool disableColliders = true)
    {
        if (hasPhysics != null && hasPhysics == false) return;

        hasPhysics = false;

        if (disableColliders)
        {
            Collider[] colliders = GetComponentsInChildren<Collider>();

            foreach(Collider c in colliders) if(!c.isTrigger)c.enabled = false;
        }
        // The Rigidbody is destroyed even when disableColliders is false.
        Destroy(gameObject.GetComponent<Rigidbody>());
    }

    bool? hasPhysics;

    public void ResetShelfTime()
    {
        shelfLifeTimer = shelfLife;
    }

    /// <summary>
    /// Every client plays the sound and the explosion effect. Only the master client spawns the
    /// networked trash and its dirt. The owner then network-destroys the item, while other clients
    /// remove only this component.
    /// </summary>
    void Spoil()
    {
        AudioManager.PlayOneShot("event:/06_Items/03_Minor_Items/02_Trash/trash_decomposing", transform.position);
        if (spoilObjectPrefab != null)
        {
            GameObject ex = Instantiate(Resources.Load<GameObject>("FX_FoodExplosion"), Vector3.zero, Quaternion.identity);
            ex.transform.position = transform.position;

            if (PhotonNetwork.IsMasterClient)
            {
                GameObject trash = PhotonNetwork.InstantiateSceneObject(spoilObjectPrefab.name, transform.position, transform.rotation);

                CreateExplosionDirtBelowOnce dirt = trash.GetComponent<CreateExplosionDirtBelowOnce>();

                if (dirt)
                {
                    dirt.Paint();
                    dirt.SpreadDirt(RoomManager.Instance.GetRoomThatContains(transform.position));
                }
            }
        }

        if (photonView.IsMine)
        {
            PhotonNetwork.Destroy(photonView);
        }
        else
        {
            Destroy(this);
        }
    }

    [PunRPC]
    void DestroySelf()
    {
        if (photonView.IsMine)
        {
            PhotonNetwork.Destroy(photonView);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (dirtsFloor && !IsNotOnTheFloor)
        {
            // Even gentle impacts above 0.08 relative speed leave dirt. Only the owner spawns the
            // networked dirt, so one impact leaves one dirt for all clients.
            if (collision.relativeVelocity.magnitude > 0.08f && photonView.IsMine)
            {
                PhotonNetwork.Instantiate("ExplosionDirt-Micro", transform.position, Quaternion.identity);
            }
        }
    }

    void OnDestroy()
    {
        RemovePhysics();
    }

    /// <summary>
    /// Reference-counted highlight. Two true calls and then one false call leave it lit, and the
    /// count never drops below zero. Only materials whose shader name contains "PBR" get the
    /// _Highlight keyword and value.
    /// </summary>
    public void Highlight(bool active)
    {
        if (this == null || gameObject == null) return;
        if (active)
        {
            highlightCounter++;
        }
        else
        {
            highlightCounter = Mathf.Max(highlightCounter - 1, 0);
        }
        targetHighlight = highlightCounter > 0 ? 1 : 0;
        outlineHighlight = highlightCounter > 0;
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].material.shader.name.Contains("PBR"))
            {
                if (!renderers[i].material.IsKeywordEnabled("_Highlight")) renderers[i].material.EnableKeyword("_Highlight");
                renderers[i].material.SetFloat("_Highlight", targetHighlight);
            }
        }
    }

    public ShipRoom roomWhenLastDroppedOrStored;

    /// <summary>
    /// Called from Update on every unpaused frame, so the hover colour is reissued each frame while
    /// outlineHighlight is set.
    /// </summary>
    public void UpdateHighlight()
    {
        if (outlineHighlight)
        {
            highlighter.Hover(GameValues.Instance.highlightColorGrabobject);
        }
    }
    /// <summary>
    /// The object is registered as an observable, but nothing is written to or read from the
    /// stream.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }

    /// <summary>
    /// Update calls the bool overload directly, so overriding this parameterless form changes only
    /// callers that use it.
    /// </summary>
    protected virtual void LostInSpace() { LostInSpace(false); }

    protected void LostInSpace(bool backToNearestPlayer = false)
    {
        // The flag keeps a second routine from starting until the first one clears it at its end.
        if (isLostInSpace) return;
        isLostInSpace = true;
        StartCoroutine(LostInSpaceRoutine(backToNearestPlayer));
    }

    protected virtual IEnumerator LostInSpaceRoutine(bool backToNearestPlayer = false)
    {
        // The scale before shrinking is saved so that it can be restored when the item reappears.
        Vector3 localScale = transform.localScale;
        LeanTween.scale(gameObject, Vector3.zero, 0.2f).setEaseOutExpo();

        Instantiate(Resources.Load<GameObject>("StarBlink"), transform.position, Quaternion.identity);

        yield return new WaitForSeconds(0.3f);

        // Trash, and enemies with gravity off, are network-destroyed by their owner instead of
        // being returned.
        if (objectId == "Trash" || (this is GrabObjectEnemy && rbody.useGravity == false) )
        {
            if (photonView.IsMine)
            {
                PhotonNetwork.Destroy(this.photonView);
                yield break;
            }
        }

        Rigidbody r = GetComponent<Rigidbody>();
        if (r) r.velocity = Vector3.zero;

        Vector3 instantiatePos;

        // Picks the nearest living player. With nobody alive, or when the caller asked for the
        // delivery point, the item goes to a random point within one unit of the delivery point.
        if (backToNearestPlayer && MultiplayerManager.instance.playerCharacters.Exists(p => p.dead == false))
        {
            // Picks the nearest living player; with none alive the item goes to the delivery point.
            PlayerCharacter closestPlayer = MultiplayerManager.instance.playerCharacters.FindAll(p => p.dead == false).OrderBy(c => Vector3.Distance(c.transform.position, transform.position)).First();

            instantiatePos = closestPlayer.transform.position + Random.insideUnitSphere;
        }
        else
        {
            instantiatePos = ShopManager.Instance.deliveryTransform.position + Random.insideUnitSphere;
        }

        GameObject vfx = Instantiate(Resources.Load<GameObject>("FX_ItemDeliveryPortal"), instantiatePos, ShopManager.Instance.deliveryTransform.rotation);
        AudioManager.PlayOneShot("event:/02_UI/01_General_UI/item_spawn", vfx.transform.position - Vector3.up);
        // Waits for the portal effect's own CallbackEvent time, then grows back to the saved scale
        // while moving to the chosen spot. The flag is cleared after the 0.3 second tween.
        yield return new WaitForSeconds(vfx.GetComponent<CallbackEvent>().time);
        Destroy(vfx, 5f);
        LeanTween.scale(gameObject, localScale, 0.3f).setEaseOutExpo();
        transform.position = instantiatePos;
        yield return new WaitForSeconds(0.3f);
        isLostInSpace = false;

    }

    /// <summary>
    /// Includes inactive children, so hidden parts are switched as well.
    /// </summary>
    public void SetActiveRenderers(bool status)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        foreach(Renderer r in renderers)
        {
            r.enabled = status;
        }
    }
}
