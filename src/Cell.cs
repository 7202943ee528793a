using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid coordinate (construction grid or dirt grid). Used as a dictionary and hash-set key.
/// </summary>
public struct Cell
{
    public short x;
    public short y;

    public Cell(short x, short y)
    {
        this.x = x;
        this.y = y;
    }

    public Cell(int x, int y)
    {
        this.x = (short)x;
        this.y = (short)y;
    }

    /// <summary>
    /// Rounds each component to the nearest cell; Vector2.zero gives cell (0, 0), so a cell can
    /// be compared with a Vector2 through the Cell operators.
    /// </summary>
    public static implicit operator Cell(Vector2 v)
    {
        return new Cell(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
    }

    public static bool operator ==(Cell a, Cell b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Cell a, Cell b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is Cell && this == (Cell)obj;
    }

    public override int GetHashCode()
    {
        return (x << 16) ^ (y & 0xFFFF);
    }

    public class CellComparer : IEqualityComparer<Cell>
    {
        public bool Equals(Cell a, Cell b)
        {
            return a == b;
        }

        public int GetHashCode(Cell cell)
        {
            return cell.GetHashCode();
        }
    }
}
