/// <summary>
/// Height layer of the construction grid a constructable occupies.
/// </summary>
public enum ModuleTier
{
    Middle
}
