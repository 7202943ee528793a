/*
 * Adapts the grab item for a stunned enemy. Physics is frozen in place rather than removed, and
 * the Rigidbody is kept. Grabbing stuns the enemy if it isn't stunned already. Leaving storage
 * turns the stun effect back on and resets the stun timer, and the component disables itself once
 * the enemy is no longer stunned.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.AI;

public class GrabObjectEnemy : GrabObject
{
    private Animator enemyAnimator;
    private NavMeshAgent agent;

    public override int grabPriority => (int)Priorities.Enemy;

    public EnemyAI enemy;

    public override void Start()
    {
        base.Start();
        // The enemy reference is taken from the Cockroach component on this object.
        enemy = GetComponent<Cockroach>();
        enemyAnimator = enemy.animator;
        agent = GetComponent<NavMeshAgent>();
        // Calls AddPhysics again after base.Start so that the enemy's drag and rotation
        // constraints are applied.
        AddPhysics();
    }

    public override void Update()
    {
        base.Update();

        // The base Update has already set the local pose, and this then zeroes the local rotation
        // whenever the enemy is held or stored.
        if (isBeingGrabbed || IsBeingStored)
        {
            transform.localRotation = default(Quaternion);
        }

        if (IsBeingStored)
        {
            if(enemyAnimator.GetInteger("StunStages") > 0)
            {
                enemyAnimator.transform.Find("StunFX").gameObject.SetActive(false);
            }
            if (agent && agent.enabled)
            {
                agent.enabled = false;
            }
        }
        else
        {
            // Outside storage a hidden stun effect means the enemy has just left storage. The
            // ungrab hook runs, the stun timer restarts, and the effect is shown again, so this
            // happens only once.
            if(!enemyAnimator.transform.Find("StunFX").gameObject.activeInHierarchy)
            {
                OnUngrab();
                GetComponent<Vulnerable>().ResetStunTimer();
                enemyAnimator.transform.Find("StunFX").gameObject.SetActive(true);
            }
        }

        // Once the stun wears off, the component turns itself off and its Update no longer runs.
        if (enemy.Vulnerable.isStunned == false)
        {
            this.enabled = false;
        }
    }

    /// <summary>
    /// Keeps the Rigidbody instead of destroying it. It freezes everything only while the enemy is
    /// held or stored, and otherwise does nothing.
    /// </summary>
    public override void RemovePhysics(bool disableColliders = true)
    {
        if (IsBeingStored || isBeingGrabbed)
        {
            rbody.constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    public override void AddPhysics()
    {
        // Constraints are set before base.AddPhysics, which then runs its own setup. Drag is then
        // lowered to 1 from the base value of 10.
        rbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

        base.AddPhysics();
        if (rbody != null)
        {
            rbody.drag = 1;
        }
    }

    protected override void OnGrab()
    {
        Rigidbody rigidbody = GetComponent<Rigidbody>();

        if (rigidbody != null)
        {
            rigidbody.constraints = RigidbodyConstraints.None;
        }

        if (enemy.Vulnerable.isStunned == false)
        {
            // For this one stun call the enemy's maximum stun stages are set to 1, and the saved
            // value is restored right after.
            int savedMaxStunStages = enemy.Vulnerable.maxStunStages;
            enemy.Vulnerable.maxStunStages = 1;
            enemy.Vulnerable.Stun(true);
            enemy.Vulnerable.maxStunStages = savedMaxStunStages;
        }
    }

    protected override void OnUngrab()
    {
        Rigidbody rigidbody = GetComponent<Rigidbody>();

        if (rigidbody != null)
        {
            // Stands the enemy upright, keeping only its yaw, and locks its rotation so that it
            // stays upright after being dropped.
            transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
            rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        }
    }

    /// <summary>
    /// An empty override. It stops only calls that use the parameterless form, because Update calls
    /// the bool overload.
    /// </summary>
    protected override void LostInSpace()
    {

    }
}
