using System.Collections.Generic;

/// <summary>
/// Counts statistics per local player (items grabbed, seconds rested, times fainted).
/// </summary>
public class PlayerStatsManager : Singleton<PlayerStatsManager>
{
    readonly Dictionary<int, Dictionary<StatType, int>> totals = new Dictionary<int, Dictionary<StatType, int>>();

    public void UpdateTracking(int playerIDLocal, StatType stat, int amount)
    {
        Dictionary<StatType, int> stats;
        if (!totals.TryGetValue(playerIDLocal, out stats))
        {
            stats = new Dictionary<StatType, int>();
            totals[playerIDLocal] = stats;
        }
        int current;
        stats.TryGetValue(stat, out current);
        stats[stat] = current + amount;
    }

    /// <summary>
    /// The total counted so far for a player, 0 if nothing was counted.
    /// </summary>
    public int GetTracking(int playerIDLocal, StatType stat)
    {
        Dictionary<StatType, int> stats;
        int value = 0;
        if (totals.TryGetValue(playerIDLocal, out stats))
        {
            stats.TryGetValue(stat, out value);
        }
        return value;
    }
}
