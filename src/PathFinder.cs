using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// A* search over Tiles with move costs, hex distance as the estimate. Blocked tiles are never
/// passed through; hidden tiles cost 1 and, with AllowOnlyHidden, may be entered even if
/// impassable. Returns null where there is no path.
/// </summary>
public static class PathFinder
{
    public enum ImpassableOptions
    {
        None,
        AllowOnlyHidden,
        AllowAll
    }

    // Keyed by the end tiles, the options and a hash of the blocked and hidden lists' content, so
    // a cached path is only reused while the same tiles are blocked and hidden.
    private static Dictionary<(Tile, Tile, ImpassableOptions, long, long), Path<Tile>> cache =
        new Dictionary<(Tile, Tile, ImpassableOptions, long, long), Path<Tile>>();
    private static int cacheHits;
    private static int cacheMisses;

    public static Path<Tile> FindPath(Tile start, Tile destination, List<Tile> blocked, List<Tile> hidden, bool allowImpassable = false, bool useCache = false)
    {
        ImpassableOptions opts = allowImpassable ? ImpassableOptions.AllowAll : ImpassableOptions.None;
        return FindPath2(start, destination, blocked, hidden, opts, useCache);
    }

    public static Path<Tile> FindPath2(Tile start, Tile destination, List<Tile> blocked, List<Tile> hidden, ImpassableOptions impassable, bool useCache)
    {
        Stopwatch timer = Stopwatch.StartNew();
        (Tile, Tile, ImpassableOptions, long, long) key = default;
        Path<Tile> path;
        if (useCache)
        {
            key = (start, destination, impassable, listHash(blocked), listHash(hidden));
            if (cache.TryGetValue(key, out path))
            {
                cacheHits++;
                return path;
            }
            cacheMisses++;
        }

        path = search(start, destination, new HashSet<Tile>(blocked ?? new List<Tile>()), new HashSet<Tile>(hidden ?? new List<Tile>()), impassable);
        if (useCache)
        {
            cache[key] = path;
        }
        Logging.AddProfileData("PathFinder.FindPath", timer.Elapsed.TotalMilliseconds);
        return path;
    }

    private static Path<Tile> search(Tile start, Tile destination, HashSet<Tile> blocked, HashSet<Tile> hidden, ImpassableOptions impassable)
    {
        Func<Tile, bool> canEnter = t => !blocked.Contains(t) &&
            (t.Passable || impassable == ImpassableOptions.AllowAll || (impassable == ImpassableOptions.AllowOnlyHidden && hidden.Contains(t)));
        HashSet<Tile> closed = new HashSet<Tile>();
        // Equal estimates leave the queue in the order they were added.
        PriorityQueue<Path<Tile>, (int, int)> queue = new PriorityQueue<Path<Tile>, (int, int)>();
        int order = 0;
        queue.Enqueue(new Path<Tile>(start), (0, order++));
        while (queue.Count > 0)
        {
            Path<Tile> path = queue.Dequeue();
            Tile tile = path.LastStep;
            if (closed.Contains(tile))
            {
                continue;
            }
            if (tile == destination)
            {
                // The destination is the one tile a path may end on without entering it: a
                // blocked or impassable one gives a path the unit cannot take.
                path.canMoveTo = canEnter(tile);
                return path;
            }
            closed.Add(tile);
            foreach (Tile n in tile.AllNeighbours)
            {
                if (closed.Contains(n) || (n != destination && !canEnter(n)))
                {
                    continue;
                }
                Path<Tile> newPath = path.AddStep(n, n.stepCost(hidden));
                queue.Enqueue(newPath, (newPath.TotalCost + n.distanceTo(destination), order++));
            }
        }
        return null;
    }

    private static long listHash(List<Tile> tiles)
    {
        long hash = -1;
        if (tiles != null)
        {
            foreach (Tile t in tiles)
            {
                hash = hash * 1000003 + t.X * 7919 + t.Y;
            }
        }
        return hash;
    }

    public static void clearCache()
    {
        cache.Clear();
    }

    public static void resetCacheStats()
    {
        cacheHits = 0;
        cacheMisses = 0;
    }

    public static string getCacheStats()
    {
        return "Path cache: " + cacheHits + " hits, " + cacheMisses + " misses, " + cache.Count + " paths stored";
    }
}
