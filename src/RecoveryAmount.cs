/// <summary>
/// How much fatigue a resting module takes away per tick.
/// </summary>
public enum RecoveryAmount
{
    Low,
    Medium,
    High
}
