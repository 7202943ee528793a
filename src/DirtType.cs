/// <summary>
/// Kinds of floor stains; each has its brush in PaintDirtManager.
/// </summary>
public enum DirtType
{
    Alien,
    Water
}
