/*
 * Runs the flying cockroach's spit attack. On entry canSpit is cleared on every client, and the
 * owner starts a coroutine on the enemy, because a StateMachineBehaviour cannot run coroutines
 * itself. The coroutine waits one unpaused second, sends the Spit RPC and waits 0.2 seconds. It
 * then sends a buffered DirtFloor RPC one unit in front of the cockroach and dirties whatever is
 * near that spot through SpreadDirt. After a final second canSpit is set back, which the flying
 * move state checks before it spits again.
 */
using Photon.Pun;
using System.Collections;
using UnityEngine;

public class CockroachFlyingStateSpit : StateMachineBehaviour
{
    // Fields and Properties
    private EnemyAI enemy;
    private bool mine;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.transform.GetComponentInParent<EnemyAI>();
        animator.ResetTrigger("Spit");

        (enemy as Cockroach).canSpit = false;
        mine = enemy.photonView.IsMine;

        if (!enemy)
            return;

        enemy.Agent.enabled = true;
        enemy.gameObject.layer = 18;

        if (!mine)
            return;

        enemy.StartCoroutine(Spit(animator));
    }
    /// <summary>
    /// Each wait ticks in 0.1-second steps and counts a step only while the game is not paused, so
    /// a 1.0 wait needs ten unpaused ticks; pausing stretches the sequence rather than skipping it.
    /// </summary>
    private IEnumerator Spit(Animator animator)
    {
        float totalTimer = 0.0f;
        while (totalTimer < 1.0f)
        {
            yield return new WaitForSeconds(0.1f);

            if (!Singleton<LoopManager>.Instance.GamePaused)
                totalTimer += 0.1f;
        }

        enemy.photonView.RPC("Spit", RpcTarget.All);

        AudioManager.PlayOneShot("event:/05_Enemies/basic_enemy_death", enemy.transform.position);

        totalTimer = 0.0f;
        while (totalTimer < 0.2f)
        {
            yield return new WaitForSeconds(0.1f);

            if (!Singleton<LoopManager>.Instance.GamePaused)
                totalTimer += 0.1f;
        }

        // AllBuffered means clients that join later also receive this floor dirt.
        PaintDirtManager.Instance.photonView.RPC("DirtFloor", RpcTarget.AllBuffered, DirtType.Alien, enemy.transform.position + enemy.transform.forward, 0.0f, 0.055f, true);
        SpreadDirt();

        totalTimer = 0.0f;
        while (totalTimer < 1.0f)
        {
            yield return new WaitForSeconds(0.1f);

            if (!Singleton<LoopManager>.Instance.GamePaused)
                totalTimer += 0.1f;
        }

        (enemy as Cockroach).canSpit = true;
    }
    private void SpreadDirt()
    {
        // Checks colliders within 0.75 units of the point one unit ahead, the same point where the
        // floor dirt is painted.
        Collider[] others = Physics.OverlapSphere(enemy.transform.position + enemy.transform.forward, 0.75f, 513);

        foreach (Collider other in others)
        {
            Constructable constructable = other.GetComponentInParent<Constructable>();

            if (constructable != null)
            {
                // Doors, and faucets flagged porchSink, are left alone; every other constructable
                // hit receives CleanRPC with false.
                if (!(constructable is ModuleDoor) && (!(constructable is ModuleFaucet) || !(constructable as ModuleFaucet).porchSink))
                    constructable.photonView.RPC("CleanRPC", RpcTarget.AllViaServer, false);
            }

            Character character = other.GetComponent<Character>();

            if (character != null && character.playerStamina != null)
            {
                // Only player characters outside quarantine who can currently be hit gain dirt:
                // two thirds of DirtinessIncreasePerCheck, truncated to an int, so a value of 30
                // gives 20.
                if (character is PlayerCharacter && !(character as PlayerCharacter).InQuarantine && character.playerStamina.CanGetHit())
                {
                    character.playerStamina.photonView.RPC("UpdateDirt", RpcTarget.AllViaServer,
                        (int)(GameValues.Instance.DirtinessIncreasePerCheck * 2.0f / 3.0f), false, false);
                }
            }
        }
    }
}
