/*
 * Drives a pet tied to its bed. OnPhotonInstantiate finds the bed from the instantiation data.
 * Each Update records the pet's room on every client. Then, only on the owner and while unpaused,
 * it drains energy, sends the pet to rest at the bed when energy reaches zero, and refills energy
 * by eating a stored fruit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Photon.Pun;

/// <summary>
/// A pet spawned by its bed (ModulePets, whose view id comes as instantiation data). It uses up
/// energy; with no energy left it rests in its bed until a fruit stored in the bed is eaten there
/// or the energy is otherwise back to full. The owner runs it.
/// </summary>
public class Pet : MonoBehaviourPun, IPunInstantiateMagicCallback
{
    public static List<Pet> pets = new List<Pet>();

    public GameObject characterModel;
    public bool isResting;
    public bool isEating;
    public ShipRoom lastRoom;
    public float currentEnergy = 100f;

    public float maxEnergy = 100f;
    public float energyPerSecond = 1f;
    public float eatTime = 3f;

    protected ModulePets bed;
    protected NavMeshAgent agent;
    protected Animator animator;
    float eatTimer;

    protected virtual void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();
    }

    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        object[] data = photonView.InstantiationData;
        if (data != null && data.Length > 0)
        {
            // The first instantiation value is the bed's view id, and its object must carry
            // ModulePets.
            bed = PhotonView.Find((int)data[0]).GetComponent<ModulePets>();
        }
    }

    protected virtual void OnDestroy()
    {
        pets.Remove(this);
    }

    protected virtual void Update()
    {
        ShipRoom room = RoomManager.Instance.GetRoomThatContains(transform.position);
        // A null room, meaning the pet is outside every room, keeps the last known one; this also
        // runs on remote copies.
        if (room != null) lastRoom = room;

        if (LoopManager.Instance.GamePaused || !photonView.IsMine) return;

        currentEnergy = Mathf.Min(currentEnergy, maxEnergy);

        if (!isResting)
        {
            // With energyPerSecond 1, a full 100 lasts 100 seconds awake; Max stops energy at 0.
            currentEnergy = Mathf.Max(currentEnergy - energyPerSecond * Time.deltaTime, 0);
            if (currentEnergy <= 0)
            {
                isResting = true;
                GoTo(bed ? bed.bedCenter.position : transform.position);
            }
        }
        else if (isEating)
        {
            eatTimer -= Time.deltaTime;
            if (eatTimer <= 0)
            {
                isEating = false;
                // The stored item is removed on every client; energy refills whether or not the
                // item was still there.
                if (bed && bed.hasStoredItem) bed.photonView.RPC("DestroyStoredItems", RpcTarget.All);
                currentEnergy = maxEnergy;
            }
        }
        else if (bed && bed.hasStoredItem && bed.storedItem is Fruit)
        {
            isEating = true;
            eatTimer = eatTime;
        }
        else if (currentEnergy >= maxEnergy)
        {
            // Only full energy ends resting, whether it came from eating or was set from outside.
            isResting = false;
        }

        if (animator)
        {
            animator.SetBool("isResting", isResting);
            animator.SetBool("isEating", isEating);
        }
    }

    protected void GoTo(Vector3 position)
    {
        // SetDestination is called only on an enabled agent placed on the NavMesh; otherwise the
        // pet stays put.
        if (agent && agent.enabled && agent.isOnNavMesh)
        {
            agent.SetDestination(position);
        }
    }
}
