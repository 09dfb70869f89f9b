//The tile map of a generated floor
public class Floor
{
    /// <summary>
    /// Indexed [x, y]. A new array is all empty, since empty is the enum's zero value.
    /// </summary>
    private Constants.TileTypes[,] tiles;

    public Floor(int width, int height)
    {
        tiles = new Constants.TileTypes[width, height];
    }

    public int GetWidth()
    {
        return tiles.GetLength(0);
    }

    public int GetHeight()
    {
        return tiles.GetLength(1);
    }

    public void ClearMap()
    {
        FillArea(0, GetWidth(), 0, GetHeight(), Constants.TileTypes.empty);
    }

    /// <summary>
    /// Covers x to x+width-1 and y to y+height-1. SetTile has no bounds test, so a cell outside the
    /// array throws IndexOutOfRangeException.
    /// </summary>
    public void FillArea(int x, int width, int y, int height, Constants.TileTypes type)
    {
        for (int i = x; i < x + width; i++)
            for (int j = y; j < y + height; j++)
                SetTile(i, j, type);
    }

    public Constants.TileTypes GetTile(int x, int y)
    {
        // Cells off the map read as empty, which lets NearFloor look past the edges without its
        // own bounds tests.
        if (x < 0 || y < 0 || x >= GetWidth() || y >= GetHeight())
            return Constants.TileTypes.empty;
        return tiles[x, y];
    }

    public void SetTile(int x, int y, Constants.TileTypes type)
    {
        tiles[x, y] = type;
    }

    public void NormalizeMap() //walls round the floor cells
    {
        for (int x = 0; x < GetWidth(); x++)
            for (int y = 0; y < GetHeight(); y++)
                if (tiles[x, y] == Constants.TileTypes.empty && NearFloor(x, y))
                    tiles[x, y] = Constants.TileTypes.wall;
    }

    /// <summary>
    /// True if any cell of the 3x3 block around (x, y) is floor. For example, empty (0,0) next to
    /// floor at (1,1) becomes a wall.
    /// </summary>
    private bool NearFloor(int x, int y)
    {
        for (int i = x - 1; i <= x + 1; i++)
            for (int j = y - 1; j <= y + 1; j++)
                if (GetTile(i, j) == Constants.TileTypes.floor)
                    return true;
        return false;
    }
}
