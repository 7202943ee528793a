/*
 * Moves this object's NavMeshAgent toward a PlayerCharacter found anew each frame, and does
 * nothing on frames when none exists.
 */
using UnityEngine;
using UnityEngine.AI;

public class FollowPlayer : MonoBehaviour
{
    NavMeshAgent navMeshAgent;
    PlayerCharacter target;

    private void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
    }

    private void Update()
    {
        target = (PlayerCharacter)FindObjectOfType(typeof(PlayerCharacter));

        if (target != null)
            navMeshAgent.SetDestination(target.transform.position);
    }
}
