using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using FMODUnity;
using HighlightingSystem;

/// <summary>
/// Base of everything that walks the ship and carries items: the players and the cleaning robot.
/// Holds the carried item, the state flags other scripts read, and what is in reach of the grab
/// trigger (item, module, other character, dog), which the GrabTrigger child reports.
/// </summary>
public class Character : MonoBehaviourPun
{
    public Animator charAnimator;
    public GrabTrigger grabTrigger;
    public float moveSpeed = 5f;
    [EventRef] public string deathSFX;

    [HideInInspector] public GrabObject grabbing;
    public bool isGrabbing { get { return grabbing != null; } }

    [HideInInspector] public GrabObject objectInReach;
    [HideInInspector] public Module moduleInReach;
    [HideInInspector] public Constructable constructableInReach;
    [HideInInspector] public Character characterInReach;
    [HideInInspector] public Dog dogInReach;
    [HideInInspector] public PlayerStats playerStamina;
    [HideInInspector] public ShipRoom lastRoom;

    [HideInInspector] public bool dead;
    [HideInInspector] public bool stunned;
    [HideInInspector] public bool isPassedOut;
    [HideInInspector] public bool isSleeping;
    [HideInInspector] public bool isShowering;
    [HideInInspector] public bool autoPress;
    [HideInInspector] public bool doubleNextFood;
    [HideInInspector] public bool outlineHighlight;
    [HideInInspector] public bool isInteractingWithModule;
    public bool IsInteractingWithModule { get { return isInteractingWithModule; } }

    [HideInInspector] public Highlighter highlighter;
    [HideInInspector] public Color currHighlightColor;

    public virtual void Start()
    {
        playerStamina = GetComponent<PlayerStats>();
        highlighter = GetComponent<Highlighter>();
        if (!charAnimator) charAnimator = GetComponentInChildren<Animator>();
        if (!grabTrigger) grabTrigger = GetComponentInChildren<GrabTrigger>();
        currHighlightColor = GameValues.Instance.highlightColorGrabobject;
        GetCurrentRoom();
    }

    public virtual void Update()
    {
        // Keeps lastRoom current for scripts that read the field directly.
        GetCurrentRoom();
    }

    public virtual void FixedUpdate()
    {
        // Items change between loose, held and stored without trigger messages, so the item in
        // reach is chosen again every physics step; a cleared constructable (PlayerCharacter drops
        // it on a refused deconstruct press) comes back from the trigger the same way.
        if (grabTrigger)
        {
            if (!constructableInReach) ChooseModuleFromTrigger();
            ChooseInReach();
        }
    }

    /// <summary>
    /// The room that contains this character now, or the last room it was in when it stands
    /// outside every room (in a doorway).
    /// </summary>
    public ShipRoom GetCurrentRoom()
    {
        ShipRoom room = RoomManager.Instance.GetRoomThatContains(transform.position);
        if (room != null)
        {
            lastRoom = room;
        }
        return lastRoom;
    }

    public virtual IEnumerator Die()
    {
        dead = true;
        if (photonView.IsMine && grabbing)
        {
            grabbing.photonView.RPC("Ungrab", RpcTarget.AllViaServer);
        }
        AudioManager.PlayOneShot(deathSFX, transform.position);
        yield break;
    }

    /// <summary>
    /// Marks a module as reached (enter) or left (not enter); the module hears about it through
    /// OnModuleReached. Leaving only counts for the module currently in reach.
    /// </summary>
    public void ModuleInReach(Module module, bool enter)
    {
        if (enter)
        {
            // The module in use stays in reach until it lets the character go.
            if (moduleInReach == module || isInteractingWithModule) return;
            if (moduleInReach) ModuleInReach(moduleInReach, false);
            moduleInReach = module;
            module.OnModuleReached(this, true);
        }
        else if (moduleInReach == module)
        {
            // The character is free again; a module still in front comes back from the trigger
            // on the next physics step (the couch after standing up).
            moduleInReach = null;
            isInteractingWithModule = false;
            if (constructableInReach == module) SetConstructableInReach(null);
            if (module) module.OnModuleReached(this, false);
        }
    }

    public void UpdateGrabbingAnimation()
    {
        charAnimator.SetBool("isGrabbing", isGrabbing);
    }

    /// <summary>
    /// Takes the item the other character holds: it is released there and grabbed here.
    /// </summary>
    public void TakeItem(Character other)
    {
        PassItem(other.grabbing, this);
    }

    /// <summary>
    /// Hands the held item to the other character; Grab refuses if that character cannot take it,
    /// and the item then lies on the floor.
    /// </summary>
    public void GiveItem(Character other)
    {
        PassItem(grabbing, other);
    }

    void PassItem(GrabObject item, Character receiver)
    {
        if (!item) return;
        item.photonView.RPC("Ungrab", RpcTarget.AllViaServer);
        item.photonView.RPC("Grab", RpcTarget.AllViaServer, receiver.photonView.ViewID);
        UpdateGrabbingAnimation();
    }

    public void DropItem()
    {
        if (!grabbing) return;
        grabbing.photonView.RPC("Ungrab", RpcTarget.AllViaServer);
        UpdateGrabbingAnimation();
    }

    /// <summary>
    /// A short-lived marker above the character whose view id is given.
    /// </summary>
    [PunRPC]
    public void CreatePing(int viewID)
    {
        PhotonView view = PhotonView.Find(viewID);
        if (!view) return;
        Debug.Log("Ping: " + view.gameObject.name);
        GameObject marker = Instantiate(Resources.Load<GameObject>("FX_Ping"), view.transform.position + Vector3.up * 3f, Quaternion.identity);
        Destroy(marker, 2f);
    }

    #region Reach
    /// <summary>
    /// Only local players highlight what they can reach.
    /// </summary>
    bool ShowsHighlights { get { return this is PlayerCharacter && photonView.IsMine; } }

    public void OnReachEnter(Collider other)
    {
        Constructable reached = ConstructableOf(other);
        if (reached) SetModuleInReach(reached);
        ChooseInReach();
    }

    public void OnReachExit(Collider other)
    {
        Constructable left = ConstructableOf(other);
        if (left)
        {
            if (moduleInReach == left) ModuleInReach(moduleInReach, false);
            if (constructableInReach == left) SetConstructableInReach(null);
            ChooseModuleFromTrigger();
        }
        ChooseInReach();
    }

    /// <summary>
    /// Called by GrabTrigger.Reset: the module falls back to one still inside the trigger and the
    /// rest is chosen again.
    /// </summary>
    public void OnReachReset()
    {
        if (moduleInReach == null || constructableInReach == null) ChooseModuleFromTrigger();
        ChooseInReach();
    }

    /// <summary>
    /// The constructable whose activation trigger this collider is (tag "Module"), or null.
    /// </summary>
    static Constructable ConstructableOf(Collider collider)
    {
        if (!collider.CompareTag("Module")) return null;
        ActivationTrigger activation = collider.GetComponent<ActivationTrigger>();
        return activation ? activation.constructable : null;
    }

    void SetModuleInReach(Constructable constructable)
    {
        Module module = constructable as Module;
        if (module) ModuleInReach(module, true);
        SetConstructableInReach(constructable);
    }

    void ChooseModuleFromTrigger()
    {
        List<Collider> inside = grabTrigger.inside;
        for (int i = inside.Count - 1; i >= 0; i--)
        {
            Constructable constructable = inside[i] ? ConstructableOf(inside[i]) : null;
            if (constructable && constructable.isActiveAndEnabled)
            {
                SetModuleInReach(constructable);
                return;
            }
        }
    }

    void SetConstructableInReach(Constructable constructable)
    {
        if (constructableInReach == constructable) return;
        if (ShowsHighlights && constructableInReach) constructableInReach.Highlight(false, this);
        constructableInReach = constructable;
        if (ShowsHighlights && constructable) constructable.Highlight(true, this);
    }

    /// <summary>
    /// Picks the item (by GrabObject.grabMode: lowest grabPriority first, then the closest), the
    /// closest other character and the closest dog among the colliders inside the grab trigger.
    /// Nothing is picked as item while this character holds one.
    /// </summary>
    void ChooseInReach()
    {
        GrabObject bestItem = null;
        Character bestCharacter = null;
        Dog bestDog = null;

        foreach (Collider c in grabTrigger.inside)
        {
            if (!c || !c.enabled || !c.gameObject.activeInHierarchy) continue;

            Character character = c.GetComponent<Character>();
            if (character && character != this)
            {
                if (!character.dead && (bestCharacter == null || Closer(character.transform, bestCharacter.transform)))
                    bestCharacter = character;
                continue;
            }

            Dog dog = c.GetComponentInParent<Dog>();
            if (dog)
            {
                if (bestDog == null || Closer(dog.transform, bestDog.transform))
                    bestDog = dog;
                continue;
            }

            if (isGrabbing) continue;
            GrabObject item = c.GetComponentInParent<GrabObject>();
            if (item && item.isActiveAndEnabled && item.CanBeGrabbed && (bestItem == null || Better(item, bestItem)))
                bestItem = item;
        }

        if (objectInReach != bestItem)
        {
            if (ShowsHighlights && objectInReach) objectInReach.Highlight(false);
            objectInReach = bestItem;
            if (ShowsHighlights && bestItem) bestItem.Highlight(true);
        }

        if (characterInReach != bestCharacter)
        {
            if (ShowsHighlights && characterInReach) characterInReach.outlineHighlight = false;
            characterInReach = bestCharacter;
            if (ShowsHighlights && bestCharacter) bestCharacter.outlineHighlight = true;
        }

        if (dogInReach != bestDog)
        {
            if (ShowsHighlights && dogInReach) dogInReach.outlineHighlight = false;
            dogInReach = bestDog;
            if (ShowsHighlights && bestDog) bestDog.outlineHighlight = true;
        }
    }

    bool Closer(Transform a, Transform b)
    {
        return Vector3.Distance(transform.position, a.position) < Vector3.Distance(transform.position, b.position);
    }

    bool Better(GrabObject a, GrabObject b)
    {
        switch (GrabObject.grabMode)
        {
            case GrabObject.GrabMode.Priority:
                if (a.grabPriority != b.grabPriority) return a.grabPriority < b.grabPriority;
                return Closer(a.transform, b.transform);
            case GrabObject.GrabMode.Closest:
                return Closer(a.transform, b.transform);
            default:
                return false;
        }
    }
    #endregion
}
