/*
 * Sums amounts per local player id and stat, and UpdateTracking creates a player's table the first
 * time that player is seen.
 */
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
        // A stat not yet counted reads as 0, so its first call stores amount as is: 0 + 3 = 3.
        stats.TryGetValue(stat, out current);
        stats[stat] = current + amount;
    }
}
