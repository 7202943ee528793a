using Photon.Pun;
using UnityEngine;

/// <summary>
/// The quarantine spray: spraying puts the other players within reach in quarantine for
/// SprayPlayersQuarantineTime. Players and modules under quarantine are shown through their
/// materials: a progress value and an immunity flag.
/// </summary>
public class Spray : GrabObject
{
    public float sprayRange = 2f;

    public override int grabPriority => (int)Priorities.Spray;

    [PunRPC]
    public override void StartUse(Vector3 direction, PhotonMessageInfo info)
    {
        base.StartUse(direction, info);
        if (!photonView.IsMine) return;
        foreach (PlayerCharacter player in MultiplayerManager.instance.playerCharacters)
        {
            if (player != whoIsGrabbing && Vector3.Distance(player.transform.position, transform.position) < sprayRange)
            {
                player.photonView.RPC("SetQuarantine", RpcTarget.All, true);
            }
        }
    }

    public static void SetQuarantineMaterial(Renderer[] renderers, float progress)
    {
        foreach (Renderer r in renderers)
        {
            if (!r.material.IsKeywordEnabled("_Quarantine")) r.material.EnableKeyword("_Quarantine");
            r.material.SetFloat("_Quarantine", progress);
        }
    }

    public static void SetQuarantineImmunity(Renderer[] renderers, bool immune)
    {
        foreach (Renderer r in renderers)
        {
            if (!r.material.IsKeywordEnabled("_QuarantineImmunity")) r.material.EnableKeyword("_QuarantineImmunity");
            r.material.SetFloat("_QuarantineImmunity", immune ? 1f : 0f);
        }
    }
}
