/*
 * Flying egg that encloses an existing roach instead of spawning a new one. Initialize shrinks the
 * roach and then hides it. Hatch plays the burst on every client. The master client then waits,
 * spreads dirt, picks a mutation and sends Mutate to the roach before destroying the egg. Cleaning
 * the egg instead releases the roach unmutated and stunned.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Random = UnityEngine.Random;

public class EggCockroachFlying : Egg
{
    public Cockroach roach;
    Vector3 oldScale;

    public GameObject eggMesh;

    public override void Initialize(float spawnTimer, Cell gridPosition)
    {
        base.Initialize(spawnTimer, gridPosition);
        oldScale = roach.transform.localScale;
        // Undoes the 0.75 shrink from Awake and drops the egg to local height 0.
        transform.localScale = transform.localScale / 0.75f;
        transform.localPosition -= new Vector3(0, transform.localPosition.y, 0);

        // Shrinks the roach to a third over 0.3 s. Disable then hides it and restores full scale,
        // so Mutate can later tween it back from one.
        LeanTween.scale(roach.gameObject, Vector3.one / 3f, 0.3f);
        StartCoroutine(Disable());
    }

    IEnumerator Disable()
    {
        yield return new WaitForSeconds(0.3f);
        roach.gameObject.SetActive(false);
        roach.transform.localScale = Vector3.one;
    }

    [PunRPC]
    protected override void Hatch()
    {
        eggMesh.SetActive(false);
        fx = Instantiate(eggExplosionPrefab, thisTransform.position, thisTransform.rotation);
        AudioManager.PlayOneShot("event:/05_Enemies/basic_enemy_egg_hatch", thisTransform.position);
        if (PhotonNetwork.IsMasterClient)
        {
            var explosion = Instantiate(eggExplosionPainterPrefab, thisTransform.position, thisTransform.rotation);
            if (door != null)
            {
                explosion.GetComponent<CreateExplosionDirtBelowOnce>().explosionDislocation = new Vector3(0f, 1.5f, 0f);
            }
            StartCoroutine(HatchDelay(explosion.GetComponent<CreateExplosionDirtBelowOnce>()));
        }
    }

    IEnumerator HatchDelay(CreateExplosionDirtBelowOnce explosion)
    {
        yield return new WaitForSeconds(1.3f);
        explosion.SpreadDirt(room);
        explosion.Paint();
        Destroy(explosion.gameObject);
        Singleton<LoopManager>.Instance.AddTensionLevel(GameValues.Instance.eggExplodesTension);

        var mutationsInRoom = new List<Cockroach.Mutations>();
        foreach (EnemyAI enemy in room.enemies)
        {
            if (!enemy)
                continue;
            if (enemy.mutation != Cockroach.Mutations.None && !mutationsInRoom.Contains(enemy.mutation))
                mutationsInRoom.Add(enemy.mutation);
        }

        Cockroach.Mutations targetMutation;
        // If the room's live enemies show two or more distinct mutations, it picks one of those.
        // Example: Shell and Spiky present gives one of the two. Otherwise it draws from the
        // match's mutation list.
        if (mutationsInRoom.Count >= 2)
        {
            targetMutation = mutationsInRoom[Random.Range(0, mutationsInRoom.Count)];
        } 
        else
        {
            var loopManager = Singleton<LoopManager>.Instance;
            targetMutation = loopManager.matchMutations[Random.Range(0, loopManager.matchMutations.Count)];
        }
                
        // Sent via the server so every client, this one included, applies the same mutation.
        roach.photonView.RPC(nameof(Cockroach.Mutate), RpcTarget.AllViaServer, (int)targetMutation);
        
        PhotonNetwork.Destroy(photonView);
    }

    [PunRPC]
    public void SetRoachInEgg(int roachID)
    {
        roach = PhotonView.Find(roachID).gameObject.GetComponent<Cockroach>();
        roach.insideEgg = true;
    }

    [PunRPC]
    public void InitializeRPC(float spawnTimer, short xPos, short yPos)
    {
        Initialize(spawnTimer, new Cell(xPos, yPos));
    }

    /// <summary>
    /// Stops Disable so it can't hide the roach again, then shows the roach at full scale and stuns
    /// it.
    /// </summary>
    protected override void OnClean(bool clean)
    {
        roach.insideEgg = false;
        StopAllCoroutines();
        roach.gameObject.SetActive(true);
        LeanTween.scale(roach.gameObject, Vector3.one, 0.2f);
        roach.Vulnerable.Stun(true);
    }
}
