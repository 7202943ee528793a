/// <summary>
/// The broom, swung as a melee weapon. Its own handling lives in GrabObject (dropped halfway
/// towards the carrier) and EnemyAI (pests react to a player holding it).
/// </summary>
public class Broom : MeleeWeapon
{
    public override int grabPriority => (int)Priorities.Broom;
}
