/*
 * Tags its GameObject "Module" on Awake and finds the Constructable on itself or a parent.
 */
using UnityEngine;

public class ActivationTrigger : MonoBehaviour
{
    public Constructable constructable;
    Collider colliderCollided;

    private void Awake()
    {
        gameObject.tag = "Module";
        constructable = GetComponentInParent<Constructable>();
    }
}
