/// <summary>
/// Challenge that changes the players' rules. With dontRestOnTheFloor the match is lost as soon
/// as every player is asleep, passed out or dead.
/// </summary>
public class ChallengeStats : Challenge
{
    public bool dontRestOnTheFloor;

    public override ChallengeType Type
    {
        get { return ChallengeType.Stats; }
    }
}
