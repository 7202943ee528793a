/// <summary>
/// What a grid cell holds on one tier, as GetGridState reports it.
/// </summary>
public enum GridState
{
    Empty,
    Occupied,
    Outlet
}
