/*
 * Base class for networked eggs that grow through animationStages steps and then hatch. Initialize
 * splits the spawn time into equal steps. The owner's Update counts down each step, advances the
 * animator stage, plays a grow sound and, at the last stage, sends Hatch to all clients for the
 * subclass to carry out. Clean removes an egg early: it frees its door slot, shrinks and destroys
 * it, and notifies OnEggDestroyed. Setting room registers the egg in that room's eggsInside, and
 * OnDestroy removes it.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using Photon.Pun;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public abstract class Egg : MonoBehaviour
{
    public int animationStages = 3;
    [SerializeField] protected GameObject eggExplosionPrefab;
    [SerializeField] protected GameObject eggExplosionPainterPrefab;
    
    [FoldoutGroup("Audio", 1)]
    [SerializeField, EventRef] private string spawnSFX;

    private Animator eggAnimator;
    protected Transform thisTransform;
    protected Cell gridPosition;
    public ShipRoom _room;
    
    public ShipRoom room
    {
        get => _room;
        // Adds the egg to the new room only if it isn't already listed, so repeated assignments
        // leave no duplicates.
        set
        {
            _room = value;
            if (room != null &&!room.eggsInside.Contains(this))
            {
                room.eggsInside.Add(this);
            }
        }
    }

    /// <summary>
    /// Resolves the room from the egg's position the first time it is needed, and caches it through
    /// the setter.
    /// </summary>
    public ShipRoom GetRoom()
    {
        if (room == null)
        {
            room = RoomManager.Instance.GetRoomThatContains(transform.position);
        }
        return room;
    }

    public Cell GridPosition => gridPosition;

    [NonSerialized] public PhotonView photonView;
    public float spawnTimer;
    protected float animationTimerStep;
    public int currentAnimationStage;
    protected int lastGrowSoundStage;

    [NonSerialized] public ModuleDoor door;
    [NonSerialized] public Transform slotOnDoor;

    public UnityAction<Egg, EnemyAI> OnEggDestroyed;

    protected GameObject fx;

    public void Awake()
    {
        thisTransform = GetComponent<Transform>();
        photonView = GetComponent<PhotonView>();
        // Every egg starts at three quarters of its prefab scale; the flying egg divides this back
        // out.
        transform.localScale *= 0.75f;
        eggAnimator = GetComponentInChildren<Animator>();
    }

    public virtual void Initialize(float spawnTimer, Cell gridPosition)
    {
        this.gridPosition = gridPosition;
        // Example: spawnTimer 9 with 3 stages gives 3 s steps. The stage reaches 1, 2 and 3 at 3,
        // 6 and 9 s, and hatching starts at stage 3.
        animationTimerStep = spawnTimer / animationStages;
        this.spawnTimer = animationTimerStep;
        currentAnimationStage = 0;
        // 99 matches no stage, so the first advance always plays its grow sound.
        lastGrowSoundStage = 99;
        AudioManager.PlayOneShot(spawnSFX, thisTransform.position);
    }

    private void Update()
    {
        if (photonView.IsMine && !Singleton<LoopManager>.Instance.GamePaused)
        {
            spawnTimer -= Time.deltaTime;
            if (spawnTimer <= 0f)
            {
                eggAnimator.SetInteger("Stages", ++currentAnimationStage);
                spawnTimer = animationTimerStep;
                if (lastGrowSoundStage != currentAnimationStage)
                {
                    // The sound index is one above the new stage, so stage 1 plays the clip
                    // numbered 02.
                    AudioManager.PlayOneShot("event:/05_Enemies/basic_enemy_egg_grow_0" + (currentAnimationStage + 1), transform.position);
                    lastGrowSoundStage = currentAnimationStage;
                }
                
                if (currentAnimationStage == animationStages)
                {
                    photonView.RPC(nameof(Hatch), RpcTarget.All);
                }
            }
        }
    }

    [PunRPC]
    protected abstract void Hatch();

    [PunRPC]
    public void FindDoor()
    {
        float closestDistance = float.MaxValue;
        foreach (var module in ModuleManager.Instance.Modules)
        {
            if (module is ModuleDoor moduleDoor)
            {
                var dist = Vector3.Distance(transform.position, module.transform.position);
                if (dist < closestDistance)
                {
                    closestDistance = dist;
                    door = moduleDoor;
                }
            }
        }
        
        closestDistance = float.MaxValue;
        foreach (var eggSlot in door.allEggSlots)
        {
            var dist = Vector3.Distance(transform.position, eggSlot.position);
            if (dist < closestDistance)
            {
                closestDistance = dist;
                slotOnDoor = eggSlot;
            }
        }

        door.slotToEgg[slotOnDoor] = this;
    }

    [PunRPC]
    public void CleanRPC(bool clean)
    {
        // Removes any hatch effect before cleaning.
        if (fx)
        {
            Destroy(fx);
        }
        Clean(clean);
    }

    /// <summary>
    /// With clean true, the egg frees its door slot, plays a water hit, shrinks over 0.35 s and is
    /// destroyed when the shrink ends. Listeners get a null enemy because nothing hatched. OnClean
    /// runs for either value.
    /// </summary>
    public void Clean(bool clean)
    { 
        if (clean)
        {
            if (door != null)
            {
                door.slotToEgg[slotOnDoor] = null;
            }
            
            StopAllCoroutines();
            var obj = Instantiate(Resources.Load<GameObject>("FX_WaterHit"), Vector3.zero, Quaternion.identity);
            obj.transform.position = transform.position;
            LeanTween.scale(gameObject, new Vector3(0f, 0f, 0f), 0.35f);
            Destroy(gameObject, 0.35f);
            if (OnEggDestroyed != null && OnEggDestroyed.GetInvocationList().Length > 0)
            {
                OnEggDestroyed(this, null);
            }
        }
        OnClean(clean);
    }

    protected virtual void OnClean(bool clean)
    {
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, 2.3f);
    }

    private void OnDestroy()
    {
        room.eggsInside.Remove(this);
    }

    [PunRPC]
    public void SetRoom(string roomName)
    {
        room = GameObject.Find(roomName).GetComponent<ShipRoom>();
    }
}
