/// <summary>
/// Kind of a grab object; None when unset.
/// </summary>
public enum ObjectType
{
    None
}
