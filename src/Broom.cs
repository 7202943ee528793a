/// <summary>
/// The broom. Its own handling lives in GrabObject (dropped halfway towards the carrier) and
/// EnemyAI (pests react to a player holding it).
/// </summary>
public class Broom : GrabObject
{
    public override int grabPriority => (int)Priorities.Broom;
}
