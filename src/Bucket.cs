using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

/// <summary>
/// Water bucket. Filled at a faucet; using it while full throws the water in front of the thrower,
/// washing the floor, modules, eggs, aliens and players it reaches. A dirty bucket throws dirty
/// water that stains the floor instead.
/// </summary>
public class Bucket : GrabObject
{
    public static List<Bucket> buckets = new List<Bucket>();

    public bool isFull;
    public bool IsFull { get { return isFull; } }
    public bool dirty;

    public GameObject water;
    public float throwDistance = 1.5f;
    public float splashRadius = 1.5f;
    public float stampScale = 0.1f;
    [SerializeField, FMODUnity.EventRef] string fillSFX, throwSFX;

    public override int grabPriority { get { return (int)Priorities.Bucket; } }

    void Awake()
    {
        buckets.Add(this);
    }

    void OnDestroy()
    {
        buckets.Remove(this);
        RemovePhysics();
    }

    public override void Start()
    {
        base.Start();
        if (water) water.SetActive(isFull);
    }

    /// <summary>
    /// A full bucket carries "-Full" in its ObjectId (faucets strip it on pickup); the fill sound
    /// plays only when it was not full before.
    /// </summary>
    public void FillBucket(bool fill, bool wasFull)
    {
        isFull = fill;
        if (water) water.SetActive(fill);
        if (fill)
        {
            if (!ObjectId.EndsWith("-Full")) ObjectId += "-Full";
            if (!wasFull) AudioManager.PlayOneShot(fillSFX, transform.position);
        }
        else
        {
            ObjectId = ObjectId.Replace("-Full", string.Empty);
        }
    }

    [PunRPC]
    public override void StartUse(Vector3 direction, PhotonMessageInfo info)
    {
        base.StartUse(direction, info);
        if (isFull && whoIsGrabbing != null)
        {
            ThrowWaterRPC(whoIsGrabbing.transform.position, whoIsGrabbing.transform.rotation);
        }
    }

    /// <summary>
    /// Every client empties the bucket and plays the splash; the bucket's owner sends the washing
    /// once: a floor stamp and CleanRPC to everything within splashRadius of the landing point.
    /// </summary>
    [PunRPC]
    public void ThrowWaterRPC(Vector3 position, Quaternion rotation)
    {
        if (!isFull) return;

        Vector3 target = position + rotation * Vector3.forward * throwDistance;
        FillBucket(false, true);
        AudioManager.PlayOneShot(throwSFX, target);
        GameObject fx = Instantiate(Resources.Load<GameObject>("FX_WaterHit"), target, Quaternion.identity);
        Destroy(fx, 3f);

        if (!photonView.IsMine) return;

        PaintDirtManager.Instance.photonView.RPC("DirtFloor", RpcTarget.AllBuffered, dirty ? DirtType.Alien : DirtType.Water, target, rotation.eulerAngles.y, stampScale);
        if (dirty) return;

        List<Object> washed = new List<Object>();
        foreach (Collider col in Physics.OverlapSphere(target, splashRadius))
        {
            Constructable constructable = col.GetComponentInParent<Constructable>();
            if (constructable != null && !washed.Contains(constructable))
            {
                washed.Add(constructable);
                constructable.photonView.RPC("CleanRPC", RpcTarget.All, true, true);
            }

            EnemyAI enemy = col.GetComponentInParent<EnemyAI>();
            if (enemy != null && !washed.Contains(enemy))
            {
                washed.Add(enemy);
                enemy.photonView.RPC("CleanRPC", RpcTarget.All, true, true);
            }

            Egg egg = col.GetComponentInParent<Egg>();
            if (egg != null && !washed.Contains(egg))
            {
                washed.Add(egg);
                PhotonView eggView = egg.GetComponent<PhotonView>();
                if (eggView != null) eggView.RPC("CleanRPC", RpcTarget.All, true);
            }

            PlayerCharacter player = col.GetComponentInParent<PlayerCharacter>();
            if (player != null && !washed.Contains(player) && player.playerStamina != null)
            {
                washed.Add(player);
                player.playerStamina.photonView.RPC("UpdateDirt", RpcTarget.All, 0, true, false);
            }
        }
    }
}
