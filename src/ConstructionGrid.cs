using UnityEngine;

/// <summary>
/// The square grid that furniture is built on. A cell is `cellsize` world units wide and cell
/// (0, 0) is centred on the world origin; the grid's y axis runs along world z.
/// </summary>
public class ConstructionGrid : Singleton<ConstructionGrid>
{
    public static float cellsize = 2f;

    public static Cell WorldToGrid(Vector3 position)
    {
        return new Cell(Mathf.RoundToInt(position.x / cellsize), Mathf.RoundToInt(position.z / cellsize));
    }

    public static Vector3 GridToWorld(Cell cell)
    {
        return new Vector3(cell.x * cellsize, 0f, cell.y * cellsize);
    }

    /// <summary>
    /// What the cell holds on the given tier: a room's power outlet, a built constructable of that
    /// tier, or nothing.
    /// </summary>
    public GridState GetGridState(ModuleTier tier, Cell cell)
    {
        foreach (ShipRoom room in RoomManager.Instance.Rooms)
        {
            foreach (PowerOutlet outlet in room.outlets)
            {
                if (outlet.enabled && outlet.gridPos == cell)
                    return GridState.Outlet;
            }
        }

        foreach (Constructable constructable in FindObjectsOfType<Constructable>())
        {
            if (constructable.constructionTier == tier && WorldToGrid(constructable.transform.position) == cell)
                return GridState.Occupied;
        }

        return GridState.Empty;
    }
}
