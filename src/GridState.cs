/// <summary>
/// What occupies a cell of the construction grid; Empty for a free cell.
/// </summary>
public enum GridState
{
    Empty,
    Occupied,
    Outlet
}
