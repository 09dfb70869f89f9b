// Stand-in for the uDestiny grid path finder (uDestiny.Core.PathFinding) and the A* Pathfinding
// Project namespaces that AI_test.cs imports but does not use.
using System.Collections.Generic;
using UnityEngine;

namespace uDestiny.Core
{
    public static class PathFinding
    {
        // Longest path (in cells) searched when the caller asks for a limited path.
        const float MaxLength = 40;

        // A* over the grid cells (x, y) where passable[x, y] is true; 8 neighbours, no corner cutting.
        // Returns the cell centres from the start cell to the target cell, or null when there is no path.
        public static List<Vector2> FindPath(bool[,] passable, Vector2 from, Vector2 to, bool limitedPathLength)
        {
            int w = passable.GetLength(0), h = passable.GetLength(1);
            int sx = Mathf.RoundToInt(from.x), sy = Mathf.RoundToInt(from.y), tx = Mathf.RoundToInt(to.x), ty = Mathf.RoundToInt(to.y);
            bool Free(int x, int y) => x >= 0 && y >= 0 && x < w && y < h && passable[x, y];
            if (sx < 0 || sy < 0 || sx >= w || sy >= h || !Free(tx, ty)) return null;

            var cost = new Dictionary<int, float> { [sy * w + sx] = 0 };
            var cameFrom = new Dictionary<int, int>();
            var open = new PriorityQueue<int, float>();
            open.Enqueue(sy * w + sx, 0);
            while (open.TryDequeue(out int cell, out _))
            {
                int cx = cell % w, cy = cell / w;
                if (cx == tx && cy == ty)
                {
                    var path = new List<Vector2>();
                    for (int c = cell; ; c = cameFrom[c])
                    {
                        path.Insert(0, new Vector2(c % w, c / w));
                        if (!cameFrom.ContainsKey(c)) return path;
                    }
                }
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        int nx = cx + dx, ny = cy + dy;
                        if ((dx == 0 && dy == 0) || !Free(nx, ny) || !Free(cx + dx, cy) || !Free(cx, cy + dy)) continue;
                        float g = cost[cell] + (dx != 0 && dy != 0 ? 1.4142135f : 1);
                        int n = ny * w + nx;
                        if ((limitedPathLength && g > MaxLength) || (cost.TryGetValue(n, out float old) && old <= g)) continue;
                        cost[n] = g;
                        cameFrom[n] = cell;
                        int ax = Mathf.Abs(tx - nx), ay = Mathf.Abs(ty - ny);
                        open.Enqueue(n, g + Mathf.Abs(ax - ay) + 1.4142135f * System.Math.Min(ax, ay));
                    }
            }
            return null;
        }
    }
}

// A namespace only exists in an assembly through a type in it.
namespace Pathfinding { class Seeker { } }
namespace Pathfinding.RVO { class RVOController { } }
