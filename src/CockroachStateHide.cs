/*
 * Plays the cockroach hiding in, or infesting, its TargetModule. Every client shows the hiding
 * particles and plays the infest sound, while the owner counts up to HideAnimationTimer and then
 * infests the module. Before that, the owner leaves with Reset if the target is gone, more than 2
 * units away, or no longer targetable. The exception is an opened door it was targeting, which
 * sends it through with CrossDoor and Move. The particles are hidden again on exit.
 */
using Photon.Pun;
using UnityEngine;

public class CockroachStateHide : StateMachineBehaviour
{
    // Fields and Properties
    private Cockroach enemy;
    /// <summary>
    /// Reset on every client, but only the owner advances it.
    /// </summary>
    private float timer;
    private float hideTime;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.GetComponentInParent<Cockroach>();

        enemy.hidingParticles.gameObject.SetActive(true);
        timer = 0;

        AudioManager.PlayOneShot("event:/05_Enemies/basic_enemy_infested_object", enemy.transform.position);

        if (!enemy.photonView.IsMine)
            return;

        hideTime = GameValues.Instance.HideAnimationTimer;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Losing the target module ends hiding at once.
        if (enemy && !enemy.TargetModule && enemy.photonView.IsMine)
        {
            animator.SetTrigger("Reset");
            return;
        }

        if (!enemy || !enemy.photonView.IsMine)
            return;

        timer += Time.deltaTime;

        float distance = Vector3.Distance(enemy.transform.position, enemy.TargetModule.transform.position);

        if (distance > 2.0f)
        {
            animator.SetTrigger("Reset");
            return;
        }
        else if (!enemy.CanTargetModule())
        {
            // An opened door target sets CrossDoor, which the move state uses to send the
            // cockroach into the room on the door's other side.
            if (enemy.hasTarget && enemy.TargetModule is ModuleDoor && (enemy.TargetModule as ModuleDoor).IsOpened)
            {
                animator.SetBool("CrossDoor", true);
                animator.SetTrigger("Move");
            }
            else
            {
                animator.SetTrigger("Reset");
            }
        }
        else
        {
            enemy.transform.LookAt(enemy.TargetModule.transform);

            if (timer >= hideTime)
            {
                // Infesting an energy core counts as an attack on it. If the core's stored item
                // has an ObjectId containing Battery, the cockroach lays a mutation egg and the
                // core's stored items are destroyed.
                if (enemy.TargetModule is ModuleEnergyCore)
                {
                    ModuleEnergyCore core = enemy.TargetModule as ModuleEnergyCore;
                    Singleton<LoopManager>.Instance.timesEnergyCoreWasAttacked++;
                    if (core.hasStoredItem && core.StoredItem.ObjectId.Contains("Battery"))
                    {
                        enemy.MutationEgg();
                        enemy.TargetModule.photonView.RPC("DestroyStoredItems", RpcTarget.AllViaServer);
                    }
                }
                enemy.TargetModule.photonView.RPC("CleanRPC", RpcTarget.AllViaServer, new object[] { false, true });

                // Clearing the target means any further frame spent in this state takes the Reset
                // branch instead of infesting again.
                enemy.TargetModule = null;
                animator.SetTrigger("ToggleHide");
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy.hidingParticles.gameObject.SetActive(false);
    }
}
