/// <summary>
/// Kinds of weekly challenge: morphing spawned objects, or changed player rules.
/// </summary>
public enum ChallengeType
{
    ObjectMorph,
    Stats
}
