/// <summary>
/// Kind of an object; the only value declared here is None.
/// </summary>
public enum ObjectType
{
    None
}
