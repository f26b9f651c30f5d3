using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A map sector for path finding, in axial hex coordinates: X is the grid column shifted left by
/// half the row (see GridManager.createGridSector), Y is the row.
/// </summary>
public class Tile : GridObject
{
    public enum TileBlockType
    {
        None,
        Water,
        Mainland,
        Island,
        Town
    }

    // Axial offsets of the six hex neighbours, anticlockwise from the upper left: up-left, left,
    // down-left, down-right, right, up-right. PathFinder tries neighbours in this order, which
    // decides between paths of equal cost.
    private static readonly Point[] neighbourOffsets = new Point[] {
        new Point(0, -1), new Point(-1, 0), new Point(-1, 1),
        new Point(0, 1), new Point(1, 0), new Point(1, -1)
    };

    // Null until the sector's terrain is set.
    public int? moveCost;
    // Tiles start passable; terrain generation counts only what it has made impassable.
    public bool Passable = true;
    public TileBlockType blockType = TileBlockType.None;

    public Tile(int x, int y) : base(x, y) {}

    public IEnumerable<Tile> AllNeighbours { get; private set; }

    public IEnumerable<Tile> Neighbours
    {
        get { return AllNeighbours.Where(t => t.Passable); }
    }

    /// <summary>
    /// Links the neighbours that exist on the board. The board holds exactly the sectors of the
    /// map, so boardSize and equalLineLengths need no separate bounds check.
    /// </summary>
    public void FindNeighbours(Dictionary<Point, Tile> board, Vector2 boardSize, bool equalLineLengths)
    {
        List<Tile> neighbours = new List<Tile>();
        foreach (Point offset in neighbourOffsets)
        {
            Tile neighbour;
            if (board.TryGetValue(new Point(X + offset.X, Y + offset.Y), out neighbour))
            {
                neighbours.Add(neighbour);
            }
        }
        AllNeighbours = neighbours;
    }

    public int distanceTo(Tile other)
    {
        int dx = other.X - X;
        int dy = other.Y - Y;
        return (Math.Abs(dx) + Math.Abs(dy) + Math.Abs(dx + dy)) / 2;
    }

    public Vector3 coordsAsCube()
    {
        return new Vector3(X, -X - Y, Y);
    }

    public Vector3 getWorldCoord()
    {
        return Context.instance.gridManager.calcWorldCoord(new Vector2(X + Y / 2, Y));
    }

    public bool isBlocked()
    {
        return blockType == TileBlockType.Water || blockType == TileBlockType.Town;
    }

    /// <summary>
    /// Cost of stepping onto this tile. A tile hidden from the player costs 1, whatever lies
    /// under it; a tile with no terrain yet also costs 1.
    /// </summary>
    public int stepCost(ICollection<Tile> hiddenTiles)
    {
        if (hiddenTiles != null && hiddenTiles.Contains(this))
        {
            return 1;
        }
        return moveCost ?? 1;
    }

    /// <summary>
    /// The start tile, last in the path, costs nothing.
    /// </summary>
    public static int moveCostOfPath(IEnumerable<Tile> path, List<Tile> hiddenTiles = null)
    {
        List<Tile> steps = path.ToList();
        return steps.Take(steps.Count - 1).Sum(t => t.stepCost(hiddenTiles));
    }

    public List<Tile> truncatePathToMoveLength(Path<Tile> path, int moves)
    {
        return truncatePathToMoveLength(path.GetAsList(), moves);
    }

    /// <summary>
    /// Walks the destination-first path from this tile, its start, at true terrain costs and
    /// returns the part that can be walked now, still destination first: it ends before the first
    /// impassable tile or the first tile the moves cannot pay for.
    /// </summary>
    public List<Tile> truncatePathToMoveLength(List<Tile> path, int moves)
    {
        int reached = path.Count - 1;
        int cost = 0;
        for (int i = path.Count - 2; i >= 0; i--)
        {
            cost += path[i].stepCost(null);
            if (!path[i].Passable || cost > moves)
            {
                break;
            }
            reached = i;
        }
        return path.GetRange(reached, path.Count - reached);
    }
}
