using UnityEngine;

/// <summary>
/// The quarantine spray. Players and modules under quarantine are shown through their materials:
/// a progress value and an immunity flag.
/// </summary>
public class Spray : GrabObject
{
    public override int grabPriority => (int)Priorities.Spray;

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
