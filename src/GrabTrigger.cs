using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger collider child of a Character (in front of it, where held items sit). Keeps the
/// colliders that are inside and tells the owning Character, which picks what is in reach.
/// </summary>
public class GrabTrigger : MonoBehaviour
{
    [HideInInspector] public List<Collider> inside = new List<Collider>();
    Character owner;

    void Awake()
    {
        owner = GetComponentInParent<Character>();
        // Trigger messages can come before the owner's Start looks this trigger up.
        if (!owner.grabTrigger) owner.grabTrigger = this;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!inside.Contains(other)) inside.Add(other);
        owner.OnReachEnter(other);
    }

    void OnTriggerExit(Collider other)
    {
        inside.Remove(other);
        owner.OnReachExit(other);
    }

    /// <summary>
    /// Forgets colliders that were destroyed or switched off while inside (no exit message comes
    /// for those) and lets the owner choose again.
    /// </summary>
    public void Reset()
    {
        inside.RemoveAll(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
        owner.OnReachReset();
    }
}
