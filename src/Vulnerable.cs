using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Lets a pest be stunned by water. Each hit while stunned adds a stun stage (up to
/// maxStunStages); every stage lasts stunTimePerStage and the pest recovers one stage at a time.
/// While stunned the pest stops walking and can be carried (its GrabObject is switched on); the
/// animator int "StunStages" shows the stage. activeTime counts the seconds since the pest last
/// woke up, and invulnerableTimer blocks stuns that are not forced.
/// </summary>
public class Vulnerable : MonoBehaviour
{
    public int maxStunStages = 3;
    public float stunTimePerStage = 5f;
    public bool isStunned;
    public float invulnerableTimer;
    public float activeTime;

    int stunStage;
    float stunTimer;
    Animator animator;
    NavMeshAgent agent;
    GrabObject grabObject;
    EnemyAI enemy;

    void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        agent = GetComponent<NavMeshAgent>();
        grabObject = GetComponent<GrabObject>();
        enemy = GetComponent<EnemyAI>();
    }

    void Update()
    {
        if (LoopManager.Instance.GamePaused) return;

        if (invulnerableTimer > 0) invulnerableTimer -= Time.deltaTime;

        if (!isStunned)
        {
            activeTime += Time.deltaTime;
            return;
        }

        // The stun does not wear off while the pest is carried or stored.
        if (grabObject && grabObject.IsNotOnTheFloor) return;

        stunTimer -= Time.deltaTime;
        if (stunTimer <= 0)
        {
            stunStage--;
            if (stunStage <= 0)
            {
                Unstun();
            }
            else
            {
                stunTimer = stunTimePerStage;
                animator.SetInteger("StunStages", stunStage);
            }
        }
    }

    public void Stun()
    {
        Stun(false);
    }

    /// <summary>
    /// Adds one stun stage; force ignores the invulnerability timer.
    /// </summary>
    public void Stun(bool force)
    {
        if (!force && invulnerableTimer > 0) return;

        stunStage = Mathf.Clamp(stunStage + 1, 1, Mathf.Max(maxStunStages, 1));
        stunTimer = stunTimePerStage;
        activeTime = 0;

        if (!isStunned)
        {
            isStunned = true;
            if (agent && agent.enabled) agent.enabled = false;
            if (grabObject) grabObject.enabled = true;
        }

        animator.SetInteger("StunStages", stunStage);
        if (enemy) enemy.CheckStun();
    }

    public void Unstun()
    {
        isStunned = false;
        stunStage = 0;
        stunTimer = 0;
        activeTime = 0;
        animator.SetInteger("StunStages", 0);
    }

    public void ResetStunTimer()
    {
        stunTimer = stunTimePerStage;
    }
}
