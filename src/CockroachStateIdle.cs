/*
 * Holds a cockroach idle for a while and then fires Move. On entry any looping stunned sound is
 * stopped and dropped from the looping list. The owner then sets the wait and may pick a new
 * target.
 */
using UnityEngine;

public class CockroachStateIdle : StateMachineBehaviour
{
    // Fields and Properties
    private EnemyAI enemy;
    [SerializeField] private bool overrideDefaultTimer;
    /// <summary>
    /// Used only when overrideDefaultTimer is set; the inspector hides it otherwise.
    /// </summary>
    [SerializeField, Sirenix.OdinInspector.ShowIf("overrideDefaultTimer", true)] private float timer;
    /// <summary>
    /// Percent chance on entry to call UpdateTarget; encouraged enemies always retarget.
    /// </summary>
    [SerializeField, Range(0, 100)] private int chanceToTarget;
    private float timeLeft;

    // Methods and Functions
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemy = animator.GetComponentInParent<EnemyAI>();

        // A value of -1 marks that no stunned loop is playing; it is set back to -1 so a later
        // entry does not stop the same loop again.
        if (enemy && (enemy as Cockroach).stunnedSFXid != -1)
        {
            AudioManager.StopLoop((enemy as Cockroach).stunnedSFXid);
            (enemy as Cockroach).loopingSounds.Remove((enemy as Cockroach).stunnedSFXid);
            (enemy as Cockroach).stunnedSFXid = -1;
        }

        if (!enemy || !enemy.photonView.IsMine)
            return;

        timeLeft = timer;
        if (!overrideDefaultTimer)
        {
            // The default wait is 10 to 50 percent of PatrolWaitTimer, so 2 to 10 seconds when
            // that value is 20.
            timeLeft = GameValues.Instance.PatrolWaitTimer * Random.Range(0.1f, 0.5f);
        }

        if (enemy.encouraged || Random.Range(0, 100) < chanceToTarget)
            enemy.UpdateTarget();
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!enemy || !enemy.photonView.IsMine)
            return;

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0.0f)
            animator.SetTrigger("Move");
    }
}
