using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The square grid that furniture is built on. A cell is `cellsize` world units wide and cell
/// (0, 0) is centred on the world origin; the grid's y axis runs along world z.
/// </summary>
public class ConstructionGrid : Singleton<ConstructionGrid>
{
    public static float cellsize = 2f;

    // The cells that built constructables take, kept by the main thread as they are built and
    // removed: GetGridState also runs on the egg-spawn thread, where live objects can't be read.
    readonly Dictionary<Constructable, Cell> taken = new Dictionary<Constructable, Cell>();

    public void Take(Constructable constructable, bool take)
    {
        lock (taken)
        {
            if (take) taken[constructable] = WorldToGrid(constructable.transform.position);
            else taken.Remove(constructable);
        }
    }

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
            // By index: an outlet extension built meanwhile on the main thread only adds to the list.
            for (int i = 0; i < room.outlets.Count; i++)
            {
                if (room.outlets[i].enabled && room.outlets[i].gridPos == cell)
                    return GridState.Outlet;
            }
        }

        lock (taken)
        {
            foreach (KeyValuePair<Constructable, Cell> pair in taken)
            {
                if (pair.Key.constructionTier == tier && pair.Value == cell)
                    return GridState.Occupied;
            }
        }

        return GridState.Empty;
    }
}
