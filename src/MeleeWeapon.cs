/*
 * Drives a grabbed melee weapon's attack animation over Photon RPCs. Starting use sets the
 * holder's "isAttacking" animator flag only when their stamina can take one more fatigue point,
 * and clears it otherwise. Stopping use always clears it.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Pun.UtilityScripts;

public class MeleeWeapon : GrabObject
{
    [SerializeField]
    protected int damage;

    [PunRPC]
    public override void StartUse(Vector3 direction, PhotonMessageInfo info)
    {
        if (whoIsGrabbing && whoIsGrabbing.playerStamina.CanIncreaseFatigue(1))
        {
            Attack();
        }
        else
        {
            StopAttacking();
        }

        base.StartUse(direction, info);
    }

    [PunRPC]
    public override void StopUse(PhotonMessageInfo info)
    {
        StopAttacking();
        base.StopUse(info);
    }

    private void Attack()
    {
        whoIsGrabbing.charAnimator.SetBool("isAttacking", true);
    }

    private void StopAttacking()
    {
        // Checks for both holder and animator, so stopping with no one grabbing does nothing.
        if (whoIsGrabbing && whoIsGrabbing.charAnimator)
            whoIsGrabbing.charAnimator.SetBool("isAttacking", false);
    }

    public virtual void Hit()
    {
    }
}
