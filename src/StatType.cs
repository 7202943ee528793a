/// <summary>
/// Per-player statistics counted by PlayerStatsManager.
/// </summary>
public enum StatType
{
    ItemsGrabbed,
    TimeRested,
    TimesFainted
}
