using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

/// <summary>
/// Anything built on the ship grid. It arrives packed in a ConstructionBox, is built from the box
/// and can be deconstructed back into one. Dirt, quarantine and skin state live here.
/// </summary>
public class Constructable : MonoBehaviourPun
{
    [SerializeField] string objectId;
    public string ObjectId { get { return objectId; } set { objectId = value; } }

    public ConstructionBoxType boxType;
    public ModuleTier constructionTier;
    public float constructionTime = 1f;
    public float deconstructionTime = 1f;

    [SerializeField] bool canChangeSkin = true;
    public bool CanChangeSkin { get { return canChangeSkin; } }
    [SerializeField] int skinIndex;
    public int textureIndex { get { return skinIndex; } set { skinIndex = value; } }

    public bool canBecomeDirty = true;
    public bool isDirty;
    public bool IsDirty { get { return isDirty; } }

    public bool InQuarantine;
    public bool canBeUsedWhileInQuarantine;

    public bool isHologramMode;
    public bool isConstructing;
    public bool CannotBeDeconstructed;

    public PowerOutlet powerOutlet;
    public ShipRoom currentRoom;

    Character whoIsDeconstructing;
    public Character WhoIsDeconstructing { get { return whoIsDeconstructing; } }
    public bool IsDeconstructing { get { return whoIsDeconstructing != null; } }
    float deconstructTimer;

    // Renderers and colliders switched off while packed, switched back on when built.
    List<Renderer> hiddenRenderers = new List<Renderer>();
    List<Collider> hiddenColliders = new List<Collider>();

    public virtual void OnConstructionStart() { }
    public virtual void OnConstruct() { }
    public virtual void OnDeconstruct() { }
    public virtual void OnPreview(Cell gridCell) { }
    public virtual void OnClean(bool clean) { }
    public virtual void OnStartQuarantine() { }

    protected virtual void Start()
    {
        if (!isHologramMode)
        {
            RegisterInRoom();
        }
    }

    /// <summary>
    /// Runs the deconstruction hold: once the deconstructing player has held for
    /// deconstructionTime the constructable goes back into a box.
    /// </summary>
    protected virtual void Update()
    {
        if (whoIsDeconstructing != null)
        {
            deconstructTimer += Time.deltaTime;
            if (deconstructTimer >= deconstructionTime)
            {
                FinishDeconstruction();
            }
        }
    }

    protected virtual void OnDestroy()
    {
        if (ConstructionGrid.Instance) ConstructionGrid.Instance.Take(this, false);
        if (currentRoom != null)
        {
            currentRoom.constructablesInRoom.Remove(this);
        }
    }

    /// <summary>
    /// The room the constructable stands in; one element, null when outside every room.
    /// </summary>
    public virtual ShipRoom[] GetCurrentRoom()
    {
        ShipRoom room = currentRoom;
        if (room == null && RoomManager.Instance)
        {
            room = RoomManager.Instance.GetRoomThatContains(transform.position);
        }
        return new ShipRoom[] { room };
    }

    protected void RegisterInRoom()
    {
        ConstructionGrid.Instance.Take(this, true);
        FindCurrentRoom();
        if (currentRoom != null && !currentRoom.constructablesInRoom.Contains(this))
        {
            currentRoom.constructablesInRoom.Add(this);
        }
    }

    /// <summary>
    /// Keeps a room already set; otherwise takes the room the constructable stands in.
    /// </summary>
    protected void FindCurrentRoom()
    {
        if (currentRoom == null && RoomManager.Instance)
        {
            currentRoom = RoomManager.Instance.GetRoomThatContains(transform.position);
        }
    }

    #region Dirt
    public void Clean()
    {
        SetClean(true);
    }

    [PunRPC]
    public void CleanRPC(bool clean)
    {
        SetClean(clean);
    }

    /// <summary>
    /// The second flag marks dirt or water coming from a splash (explosion, infestation, bucket);
    /// it is handled the same way.
    /// </summary>
    [PunRPC]
    public void CleanRPC(bool clean, bool fromSplash)
    {
        SetClean(clean);
    }

    /// <summary>
    /// Quarantined, packed and dirt-proof constructables never get dirty. Cleaning always reaches
    /// OnClean, so watering a clean module still counts.
    /// </summary>
    void SetClean(bool clean)
    {
        if (!clean && (!canBecomeDirty || InQuarantine || isHologramMode))
        {
            return;
        }
        isDirty = !clean;
        OnClean(clean);
    }
    #endregion

    public void Highlight(bool active, Character who)
    {
    }

    [PunRPC]
    public void SetTextureIndex(int index)
    {
        textureIndex = index;
        RandomMaterial randomMaterial = GetComponentInChildren<RandomMaterial>();
        if (randomMaterial != null)
        {
            randomMaterial.ApplyMaterial(index);
        }
    }

    #region Construction
    /// <summary>
    /// start begins a deconstruction by that player; a stop from the same player cancels it.
    /// </summary>
    [PunRPC]
    public void Deconstruct(bool start, int playerViewID)
    {
        Character player = FindCharacter(playerViewID);

        if (start)
        {
            if (player == null || whoIsDeconstructing != null || CannotBeDeconstructed || isHologramMode || isConstructing)
            {
                return;
            }
            whoIsDeconstructing = player;
            deconstructTimer = 0;
        }
        else if (player == whoIsDeconstructing)
        {
            whoIsDeconstructing = null;
            deconstructTimer = 0;
        }
    }

    /// <summary>
    /// Every client packs the constructable away; the master spawns the box that holds it.
    /// </summary>
    void FinishDeconstruction()
    {
        whoIsDeconstructing = null;
        deconstructTimer = 0;
        OnDeconstruct();
        Pack();

        if (PhotonNetwork.IsMasterClient)
        {
            GameObject go = PhotonNetwork.InstantiateSceneObject("GrabObject_ConstructionBox_" + boxType.ToString(), transform.position, Quaternion.identity);
            ConstructionBox box = go.GetComponent<ConstructionBox>();
            box.ObjectId = ObjectId;
            box.photonView.RPC("SetConstructable", RpcTarget.All, photonView.ViewID);
        }
    }

    /// <summary>
    /// Hides the constructable while it sits in a box: out of its room, invisible, no collisions
    /// and no Update. Safe to call twice.
    /// </summary>
    public virtual void Pack()
    {
        isHologramMode = true;
        ConstructionGrid.Instance.Take(this, false);
        if (currentRoom != null)
        {
            currentRoom.constructablesInRoom.Remove(this);
        }
        currentRoom = null;

        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            if (r.enabled)
            {
                r.enabled = false;
                hiddenRenderers.Add(r);
            }
        }
        foreach (Collider c in GetComponentsInChildren<Collider>(true))
        {
            if (c.enabled)
            {
                c.enabled = false;
                hiddenColliders.Add(c);
            }
        }
        enabled = false;
    }

    /// <summary>
    /// Builds the packed constructable at a spot: shown again, joined to the room it stands in,
    /// then OnConstructionStart, constructionTime later OnConstruct.
    /// </summary>
    public virtual void Construct(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        isHologramMode = false;

        foreach (Renderer r in hiddenRenderers)
        {
            if (r) r.enabled = true;
        }
        foreach (Collider c in hiddenColliders)
        {
            if (c) c.enabled = true;
        }
        hiddenRenderers.Clear();
        hiddenColliders.Clear();

        enabled = true;
        currentRoom = null;
        RegisterInRoom();
        OnPlaced();
        StartCoroutine(ConstructRoutine());
    }

    /// <summary>
    /// Runs when a packed constructable is placed, before OnConstructionStart.
    /// </summary>
    protected virtual void OnPlaced() { }

    IEnumerator ConstructRoutine()
    {
        isConstructing = true;
        OnConstructionStart();
        yield return new WaitForSeconds(constructionTime);
        isConstructing = false;
        OnConstruct();
    }
    #endregion

    protected Character FindCharacter(int viewID)
    {
        PhotonView view = PhotonView.Find(viewID);
        return view ? view.GetComponent<Character>() : null;
    }
}
