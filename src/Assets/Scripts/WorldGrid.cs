using UnityEngine;

//Where creatures may walk: passageMap[x, y] in world cells
public class WorldGrid : MonoBehaviour
{
    public bool[,] passageMap;

    public void InitGrid(int width, int height)
    {
        passageMap = new bool[width, height];
    }

    //for a floor laid out by hand: a cell is free when no solid thing but a creature stands on it
    public void GenerateGrid(int minX, int minY, int width, int height)
    {
        // The map only ever grows, keeping old cells. On a 40x40 map, GenerateGrid(30, 0, 20, 10)
        // grows it to 50x40.
        if (passageMap == null || passageMap.GetLength(0) < minX + width || passageMap.GetLength(1) < minY + height)
        {
            bool[,] old = passageMap;
            InitGrid(System.Math.Max(minX + width, old?.GetLength(0) ?? 0), System.Math.Max(minY + height, old?.GetLength(1) ?? 0));
            if (old != null)
                for (int x = 0; x < old.GetLength(0); x++)
                    for (int y = 0; y < old.GetLength(1); y++)
                        passageMap[x, y] = old[x, y];
        }
        for (int x = minX; x < minX + width; x++)
            for (int y = minY; y < minY + height; y++)
            {
                Collider2D coll = Physics2D.OverlapPoint(new Vector2(x, y));
                // OverlapPoint returns a single collider, so only one of several overlapping
                // colliders decides the cell.
                passageMap[x, y] = !coll || coll.isTrigger || coll.GetComponentInParent<Creature>();
            }
    }
}
