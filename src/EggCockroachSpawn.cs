/*
 * Egg that hatches into a new enemy from alienPrefabName. Hatch plays a three-quarter-size burst
 * on every client. The master client, after 1.3 s, spreads and paints dirt and raises tension. It
 * then either hands the spawn to an active object-morph challenge or instantiates the prefab
 * itself, and finally destroys the egg over the network.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;
using Random = UnityEngine.Random;

public class EggCockroachSpawn : Egg
{
    public string alienPrefabName;

    [PunRPC]
    protected override void Hatch()
    {
        fx = Instantiate(eggExplosionPrefab, thisTransform.position, thisTransform.rotation);
        fx.transform.localScale = fx.transform.localScale * 0.75f;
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

        var willMorph = false;
        // Morphing needs challenges on, a subscribed ObjectMorph handler, and an active
        // ObjectMorph challenge that morphs everything or lists a prefab with this name.
        if (ChallengeManager.Instance.isOn && ChallengeManager.Instance.ObjectMorph != null
            && ChallengeManager.Instance.ObjectMorph.GetInvocationList().Length > 0
            && ChallengeManager.Instance.HasActiveChallengeOfType(ChallengeType.ObjectMorph))
        {
            var challenges = ChallengeManager.Instance.GetAllActiveChallengesOfType(ChallengeType.ObjectMorph);
            foreach (ChallengeObjectMorph challenge in challenges)
            {
                if (challenge.morphAll)
                {
                    willMorph = true;
                    continue;
                }
                if (challenge.objectsToMorph.Find(go => go.name == alienPrefabName))
                {
                    willMorph = true;
                }
            }
        }

        if (willMorph)
        {
            ChallengeManager.Instance.ObjectMorph(this, alienPrefabName, new Vector3(thisTransform.position.x,
                thisTransform.position.y + 0.5f, thisTransform.position.z) +
                (door != null ? transform.up * 2 : Vector3.zero), Quaternion.identity);
        }
        else
        {
            // Spawns 0.5 above the egg, plus 2 along the egg's up axis when it sits on a door.
            GameObject alienObj = PhotonNetwork.InstantiateSceneObject(alienPrefabName,
                new Vector3(thisTransform.position.x, thisTransform.position.y + 0.5f, thisTransform.position.z) +
                (door != null ? transform.up * 2 : Vector3.zero), Quaternion.identity);
            var enemy = alienObj.GetComponent<EnemyAI>();
            var players = PhotonNetwork.PlayerListOthers;
            // With at least one other player, there is an even chance the new enemy's ownership
            // goes to one of them at random.
            if (Random.value < 0.5f && players.Length > 0)
            {
                enemy.photonView.TransferOwnership(players[Random.Range(0, players.Length)]);
            }
            // Only this path reports the spawned enemy. The listeners are cleared afterwards so
            // none fires again before the egg is destroyed.
            OnEggDestroyed?.Invoke(this, enemy);
        }

        OnEggDestroyed = null;
        PhotonNetwork.Destroy(photonView);
    }
}
