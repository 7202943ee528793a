using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skins of a constructable or pet. Skin i is unlocked when awards has no entry for it, its entry
/// is None, or the award has unlocked it in the shop.
/// </summary>
public class RandomMaterial : MonoBehaviour
{
    public List<Material> materials = new List<Material>();
    public List<AwardType> awards = new List<AwardType>();
    public List<Renderer> targets = new List<Renderer>();

    public bool IsUnlocked(int index)
    {
        if (index >= awards.Count || awards[index] == AwardType.None) return true;
        return AchievementsManager.Instance != null && AchievementsManager.Instance.ShopUnlock(awards[index]);
    }

    public int GetRandomUnlockedIndex()
    {
        List<int> unlocked = new List<int>();
        for (int i = 0; i < materials.Count; i++)
        {
            if (IsUnlocked(i)) unlocked.Add(i);
        }
        return unlocked.Count > 0 ? unlocked[Random.Range(0, unlocked.Count)] : 0;
    }

    /// <summary>
    /// The next unlocked skin after current, wrapping around; current when no other is unlocked.
    /// </summary>
    public int NextUnlockedIndex(int current)
    {
        for (int step = 1; step <= materials.Count; step++)
        {
            int i = (current + step) % materials.Count;
            if (IsUnlocked(i)) return i;
        }
        return current;
    }

    public void ApplyMaterial(int index)
    {
        if (index < 0 || index >= materials.Count) return;
        foreach (Renderer r in targets)
        {
            r.material = materials[index];
        }
    }
}
