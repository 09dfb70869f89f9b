/*
 * Builds one dungeon floor and fills it with content. GenerateWalls places random rectangular
 * rooms with a gap between them, links them with L-shaped corridors and instantiates a tile prefab
 * for every cell. After that, one of two population passes runs. BuildOtherForRooms works room by
 * room: the character goes in the first room, the stairs in the farthest room, and traps,
 * monsters, an optional altar, containers and decorations follow. RandomGen scatters the same
 * kinds of objects over the whole map instead. Both passes share the occupieds grid, so nothing is
 * stacked on a taken cell, and Init must run before any of this.
 */
using System.Collections.Generic;
using UnityEngine;

public class Generation : MonoBehaviour {

    [Header("Objects")]
    public GameObject[] characters;

    /// <summary>
    /// Holds one entry per dungeon depth. Depth d draws monsters from index d - 1, and any depth at
    /// or past the array length uses the last entry, so that list serves every deeper floor.
    /// </summary>
    public LevelLists[] monstersLevelLists;
    /// <summary>
    /// Optional extra monster pool. When it holds mobs, each monster spawn first has a 5% chance to
    /// come from here instead of the depth list.
    /// </summary>
    public LevelLists GenerateOnAnyFloor;
    [Space]
    public GameObject[] wallsObj;
    public GameObject[] floorObj;
    public GameObject[] bgObj;
    [Space]
    public GameObject stairs;
    public GameObject[] Altars;
    /// <summary>
    /// Containers come in three tiers, 1 to 3. Each tier has a free-standing set and a wall-mounted
    /// set (the _1/_2/_3 arrays below), and all tiers share destrObjectRandomRotation90, which is
    /// used with a 20%, 35% or 50% chance for tiers 1, 2 and 3 when no wall is adjacent.
    /// </summary>
    public GameObject[] destrObjects1;
    public GameObject[] destrObjects2;
    public GameObject[] destrObjects3;

    public GameObject[] destrObjectsOnWall_1;
    public GameObject[] destrObjectsOnWall_2;
    public GameObject[] destrObjectsOnWall_3;
    public GameObject[] destrObjectRandomRotation90;

    /// <summary>
    /// trapsObjects1 is the common trap set. trapsObjects2 only appears when the stored depth is
    /// above 3. trapsOnWalls replaces the common set next to a wall from depth 2 on, or in endless
    /// mode.
    /// </summary>
    public GameObject[] trapsObjects1;
    public GameObject[] trapsObjects2;
    public GameObject[] trapsOnWalls;

    public GameObject[] decorations;
    public GameObject[] decorOnWalls;


    [Space]
    public bool generateBackground;

    protected Floor floor;
    /// <summary>
    /// GenerateWalls overwrites this as the manager's width or height plus 8, which leaves a margin
    /// around the area where rooms can start.
    /// </summary>
    public int sizeX;
    public int sizeY;

    protected GenerationManager GenM;
    protected GameManager GManager;
    /// <summary>
    /// Rooms are kept in creation order. Index 0 is the start room in BuildOtherForRooms, and the
    /// corridor chain follows this order.
    /// </summary>
    protected List<Room> rooms = new List<Room>();


    /// <summary>
    /// Holds one flag per cell, set once something has been placed there so later passes skip that
    /// cell. BuildFloor allocates it, so every placing method needs BuildFloor to have run first.
    /// </summary>
    private bool[,] occupieds;
    /// <summary>
    /// Set only when PlaceOnRandomFloor places the stairs. RandomEnemies uses it to keep monsters
    /// at least 6 cells away from the character.
    /// </summary>
    private Vector2 charPos;

    [SerializeField]
    public class Room
    {
        public int x1, x2, y1, y2;
        public bool[,] map;
        public int price = 0;
        public Room neighbour;

        /// <summary>
        /// Width and height are added to the origin, so x2 and y2 sit one past the last cell. A
        /// room at x1 = 10 with width 7 covers columns 10 through 16.
        /// </summary>
        public Room (int x1, int width, int y1, int height)
        {
            this.x1 = x1;
            this.x2 = x1 + width;
            this.y1 = y1;
            this.y2 = y1 + height;
            this.map = new bool[width, height];
            neighbour = null;
        }

        public int Area
        {
            get { return (x2 - x1) * (y2 - y1); }
        }

        /// <summary>
        /// The sum is divided as integers before it widens to float, so centers are always whole
        /// numbers. For example, x1 = 10 and x2 = 17 give 13, not 13.5, and CreateCorridor relies
        /// on this to step exactly one cell at a time.
        /// </summary>
        public float centerX => (x1 + x2) / 2;
        public float centerY => (y1 + y2) / 2;
        public Vector2 Center => new Vector2(centerX,centerY);
    }

    /// <summary>
    /// Must run before GenerateWalls or any placing method, because those read GenM and GManager.
    /// </summary>
    public void Init() //For call from Startup
    {
        GenM = GetComponent<GenerationManager>();
        GManager = GetComponentInParent<GameManager>();
    }

    /// <summary>
    /// Tries one random placement and returns false on rejection instead of retrying, so
    /// GenerateWalls can count the failures.
    /// </summary>
    protected bool GenerateRoom()
    {
        // Random.Range with ints excludes the maximum. With sizeX = 58 and roomsOffset = 2, x is
        // drawn from 6 to 38 and width from 7 to 10, so the far third of the map is reached only
        // by a room's extent, never by its origin.
        int x = Random.Range(4 + GenM.roomsOffset, sizeX - sizeX / 3);
        int y = Random.Range(4 + GenM.roomsOffset, sizeY - sizeY / 3);

        int width = Random.Range(sizeX / 8, sizeX / 5);
        int height = Random.Range(sizeY / 8, sizeY / 5);

        // Rejects a room whose far edge plus the gap would reach the map border.
        if (x + width + GenM.roomsOffset >= sizeX || y + height + GenM.roomsOffset >= sizeY) return false;

        // Scans the room grown by roomsOffset on every side. Any floor already there, from an
        // earlier room, rejects the placement, so rooms keep at least that many cells between
        // them. Because x and y start at 4 + roomsOffset, the scan never goes below index 4.
        for (int i = x - GenM.roomsOffset; i < x + width + GenM.roomsOffset; i++)
            for (int j = y - GenM.roomsOffset; j < y + height + GenM.roomsOffset; j++)
                if (floor.GetTile(i, j) == Constants.TileTypes.floor)
                    return false;

        floor.FillArea(x, width, y, height, Constants.TileTypes.floor);

        // The Room stores the same rectangle that was just filled, so later passes can walk its
        // cells as floor.
        rooms.Add(new Room(x, width, y, height));

        return true;
    }

    /// <summary>
    /// Carves an L-shaped path: first along a's center row toward b's center column, then along
    /// that column to b's center row. Only empty cells become floor; cells that already hold a tile
    /// keep it.
    /// </summary>
    protected void CreateCorridor(Room a, Room b)
    {
        int x = (int)a.centerX;
        int y = (int)a.centerY;
        while (x != (int)b.centerX)
        {
            // Centers are whole numbers, so the clamped difference is exactly -1, 0 or 1 and the
            // walk reaches the target without overshooting. If both centers share a column, the
            // loop body never runs.
            x += (int)Mathf.Clamp(b.centerX - a.centerX, -1, 1);
            if (floor.GetTile(x, y) == Constants.TileTypes.empty)
                floor.SetTile(x, y, Constants.TileTypes.floor);
        }
        while (y != (int)b.centerY)
        {
            y += (int)Mathf.Clamp(b.centerY - a.centerY, -1, 1);
            if (floor.GetTile(x, y) == Constants.TileTypes.empty)
                floor.SetTile(x, y, Constants.TileTypes.floor);
        }
        // Marks a as linked so GenerateCorridors does not start another corridor from it.
        a.neighbour = b;
    }

    /// <summary>
    /// The parameter shadows the field of the same name, and callers pass the field. Allocating
    /// occupieds here resets every placement flag for the new floor.
    /// </summary>
    public void BuildFloor(Floor floor)
    {
        occupieds = new bool[floor.GetWidth(), floor.GetHeight()];

        // Destroys every child left over from the previous floor, meaning tiles and any objects
        // parented here. Unity performs the destruction at the end of the frame.
        for (int i = transform.childCount - 1; i >= 0; --i)
            Destroy(transform.GetChild(i).gameObject);
            
        for (int x = 0; x < floor.GetWidth(); x++)
        {
            for (int y = 0; y < floor.GetHeight(); y++)
                CreateTile(x, y, floor.GetTile(x, y));
        }
    }

    public void GenerateWalls()
    {
        // The extra 8 cells form a border. GenerateRoom also keeps room origins at least 4 +
        // roomsOffset away from the low edges.
        sizeX = GenM.width + 8;
        sizeY = GenM.height + 8;
        // WorldGrid is looked up only when missing. It is sized to the floor before CreateTile
        // writes into its passage map.
        if (GManager.WG == null)
            GManager.WG = GManager.GetComponent<WorldGrid>();
        GManager.WG.InitGrid(sizeX, sizeY);
        floor = new Floor(sizeX, sizeY);
        floor.ClearMap();
        // Clearing matters because GenerateRoom appends to this list, and both GenerateCorridors
        // and BuildOtherForRooms walk all of it.
        rooms.Clear();
        // j counts placed rooms and i counts failures. A failure undoes the j++ and increments i,
        // so generation stops after roomsCount rooms or failsMax failed attempts, whichever comes
        // first. For example, with roomsCount 8 and failsMax 100, fewer than 8 rooms result only
        // after 100 rejections.
        for (int i = 0, j = 0; j < GenM.roomsCount && i < GenM.failsMax; j++)
        {
            if (!GenerateRoom())
            {
                j--;
                i++;
            }
        }
        // Corridors are carved before NormalizeMap and BuildFloor so they become part of the
        // instantiated tiles.
        GenerateCorridors();
        floor.NormalizeMap();
        BuildFloor(floor);
    }

    /// <summary>
    /// Each unlinked room joins the first other unlinked room in list order. Tracing 4 rooms: 0
    /// joins 1, then 1 joins 2 (0 is already linked), then 2 joins 3, and 3 finds no unlinked
    /// partner. The rooms therefore form one chain 0-1-2-3, and the last room keeps a null
    /// neighbour.
    /// </summary>
    public void GenerateCorridors()
    {
        foreach (Room firstR in rooms)
            if (firstR.neighbour == null)
            {
                Room secondR = null;
                foreach (Room r in rooms)
                    if (r != firstR && r.neighbour == null)
                    {
                        secondR = r;
                        CreateCorridor(firstR, secondR);
                        break;
                    }
                    
            }
    }

    /// <summary>
    /// Room-based population, run after GenerateWalls. Creatures come first so traps and monsters
    /// raise each room's price before BuildEnvironment reads it. The altar comes before containers
    /// so its reserved cells stay empty.
    /// </summary>
    public void BuildOtherForRooms()
    {
        // Finds the room whose center lies farthest from the start room's center; that room gets
        // the stairs. With a single room, maxDInd stays 0.
        float maxD = 0;
        int maxDInd = 0;
        for (int i = 0; i < rooms.Count; i++)
            if (Vector2.Distance(rooms[0].Center, rooms[i].Center) > maxD)
            {
                maxDInd = i;
                maxD = Vector2.Distance(rooms[0].Center, rooms[i].Center);
            }
            
            


        // If one room is both first and farthest, BuildCreatures checks stairsRoom first, so that
        // center gets the stairs.
        for (int i = 0; i < rooms.Count; i++)
            BuildCreatures(rooms[i], i == 0, i == maxDInd); //Если первая комната

        // Gives roughly a 24% chance per floor of placing one altar.
        if (Random.value < 0.24f)
        {
            int maxArea = 0;
            int maxInd = -1;
            // Picks the largest room other than the start and stairs rooms whose center cell is
            // still free. If every room fails these tests, maxInd stays -1 and no altar is placed.
            for (int i = 0; i < rooms.Count; i++)
                if (rooms[i].Area > maxArea && i != 0 && i != maxDInd && !occupieds[(int)rooms[i].centerX ,(int)rooms[i].centerY]) //самая большая комната, не 1, не самая отдаленная и где нет других объектов
                {
                    maxArea = rooms[i].Area;
                    maxInd = i;
                }
            if (maxInd != -1)
                BuildAltars(rooms[maxInd]);
        }
        // Containers come after creatures and the altar, so they fill only cells those passes left
        // free.
        for (int i = 0; i < rooms.Count; i++)
            BuildEnvironment(rooms[i]);

        BuildDecorations();
        

    }

    /// <summary>
    /// Population over the whole map, without rooms. The character must be placed before the stairs
    /// because the stairs call reads the character's position, and RandomEnemies needs that stored
    /// position too.
    /// </summary>
    public void RandomGen()
    {
        PlaceOnRandomFloor(true);
        PlaceOnRandomFloor(false);
        
        RandomEnemies();
        RandomEnvironment();
        BuildDecorations();
        

    }
    /// <summary>
    /// Draws random cells until one is a free floor tile. When placing the stairs, it also rejects
    /// cells within curCharRange of the character. Each too-close draw shrinks that range by 0.005
    /// from 20, so after 1000 such draws the range is 15 and the distance rule is dropped. The loop
    /// ends only once it lands on a free floor cell.
    /// </summary>
    void PlaceOnRandomFloor(bool character)
    {
        if(!character)
            charPos = GameObject.FindObjectOfType<Character>().transform.position;
        float curCharRange = 20;
        Vector2 pos;
        int maxTries = 0;
        do
        {
            pos.x = Random.Range(0, floor.GetWidth());
            pos.y = Random.Range(0, floor.GetHeight());
            if(!character)
            {
                if (Vector2.Distance(charPos, pos) < curCharRange && maxTries < 1000)
                { //Проверка чтобы ступеньки не генерировались вблизи от персонажа
                    maxTries++;
                    curCharRange -= 0.005f;
                    // In a do-while, continue jumps to the loop condition, which repeats the
                    // distance test with the reduced range.
                    continue;
                }
            }
        } while (floor.GetTile((int)pos.x, (int)pos.y) != Constants.TileTypes.floor || occupieds[(int)pos.x, (int)pos.y] || (!character && Vector2.Distance(charPos, pos) < curCharRange && maxTries < 1000));
        if (character)
        {
            CreateCharacter(new Vector2((int)pos.x, (int)pos.y));
            
        }
            
        else
        {
            Instantiate(stairs, new Vector2((int)pos.x, (int)pos.y), Quaternion.identity);
        }
            
        // Marks the cell so later passes do not stack anything on the character or the stairs.
        occupieds[(int)pos.x, (int)pos.y] = true;
    }

    /// <summary>
    /// Scans the whole map, giving each free floor cell a 3.5% chance of one container. Of those,
    /// rand below 0.82 gives tier 1 (82%), up to 0.96 gives tier 2 (14%), and the rest give tier 3
    /// (4%).
    /// </summary>
    private void RandomEnvironment()
    {
        for (int x = 0; x < floor.GetWidth(); x++)
        {
            for (int y = 0; y < floor.GetHeight(); y++)
            {
                if (floor.GetTile(x, y) != Constants.TileTypes.floor)
                    continue;
                if (!occupieds[x, y]) //если не занято вообще
                {
                    if (Random.value < 0.035f) //шанс сгенерировать конт 3.5
                    {
                        float rand = Random.value;
                        
                        if (rand < 0.82f)
                        {
                            // Neighbours are tested in the order left, below, right, above. The
                            // first wall found sets the rotation to 0, 90, 180 or 270 degrees, and
                            // an empty wall-mounted set is skipped.
                            if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x - 1, y) == Constants.TileTypes.wall) //если рядом есть стена то поставить ее на стену
                                CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                            else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y - 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                            else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x + 1, y) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                            else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y + 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                            else
                            {
                                if(destrObjectRandomRotation90.Length > 0 && Random.value < 0.2f)
                                {
                                    // Random.Range(0, 8) yields 0 to 7, so the angle is a multiple
                                    // of 45 from 0 to 315.
                                    CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0,8) * 45)); //0 45 90...315
                                }
                                else
                                {
                                    CreateContainer(destrObjects1, new Vector2(x, y), Quaternion.identity);
                                }
                            }
                                
                        }
                        else if (rand < 0.96f) //второй тип контейнера
                        {
                            // Tiers 2 and 3 repeat the tier 1 logic with their own wall and free
                            // sets. Only the chance of using the rotatable set rises, to 35% and
                            // then 50%.
                            if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x - 1, y) == Constants.TileTypes.wall) //если рядом есть стена то поставить ее на стену
                                CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                            else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y - 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                            else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x + 1, y) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                            else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y + 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                            else
                            {
                                if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.35f)
                                {
                                    CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45)); //0 45 90...315
                                }
                                else
                                {
                                    CreateContainer(destrObjects2, new Vector2(x, y), Quaternion.identity);
                                }
                            }
                                
                        }
                        else //третий
                        {
                            if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x - 1, y) == Constants.TileTypes.wall) //если рядом есть стена то поставить ее на стену
                                CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                            else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y - 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                            else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x + 1, y) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                            else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y + 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                            else
                            {
                                if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.5f)
                                {
                                    CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45)); //0 45 90...315
                                }
                                else
                                {
                                    CreateContainer(destrObjects3, new Vector2(x, y), Quaternion.identity);
                                }
                            }
                                
                        }
                        // The cell is marked even when the chosen array is empty and
                        // CreateContainer placed nothing.
                        occupieds[x, y] = true;
                    }
                }
            }    
        }
    }

    /// <summary>
    /// Scans the whole map for free floor cells at least 6 cells from charPos. Each such cell first
    /// rolls 1% for a trap and otherwise rolls for a monster.
    /// </summary>
    private void RandomEnemies()
    {
        GameObject obj = null;
        for (int x = 0; x < floor.GetWidth(); x++)
        {
            for (int y = 0; y < floor.GetHeight(); y++)
            {

                if (floor.GetTile(x, y) == Constants.TileTypes.floor && !occupieds[x, y] && Vector2.Distance(charPos, new Vector2(x, y)) >= 6)
                {
                    if (floor.GetTile(x, y) == Constants.TileTypes.floor)
                    {
                        // Within the 1% trap roll, 80% yields a common trap and 20% a rare one.
                        // The rare trap is placed only when the stored depth exceeds 3.
                        if (Random.value <= 0.01f)
                        {
                            if (Random.value < 0.8f)
                            {
                                // GetInt without a default returns 0 for a missing key. On the
                                // first depth outside endless mode, only free-standing traps
                                // appear with a random rotation. Deeper, a trap next to a wall
                                // uses the wall set, facing the first wall found.
                                if (PlayerPrefs.GetInt("curDeep") > 1 || PlayerPrefs.GetInt("Endless") == 1)
                                {
                                    if (floor.GetTile(x - 1, y) == Constants.TileTypes.wall)
                                        obj = Instantiate(trapsOnWalls[Random.Range(0,trapsOnWalls.Length)], new Vector2(x,y), Quaternion.Euler(0, 0, 0));
                                    else if (floor.GetTile(x, y - 1) == Constants.TileTypes.wall)
                                        obj = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                                    else if (floor.GetTile(x + 1, y) == Constants.TileTypes.wall)
                                        obj = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                                    else if (floor.GetTile(x, y + 1) == Constants.TileTypes.wall)
                                        obj = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                                    else
                                        obj = Instantiate(trapsObjects1[Random.Range(0,trapsObjects1.Length)], new Vector2(x,y), Quaternion.Euler(new Vector3(0, 0, Random.Range(0,360))));
                                }
                                else
                                {
                                    obj = Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)], new Vector2(x, y), Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360))));
                                }
                                occupieds[x, y] = true;
                            }
                            else
                            {
                                if (PlayerPrefs.GetInt("curDeep") > 3)
                                {
                                    obj = Instantiate(trapsObjects2[Random.Range(0, trapsObjects2.Length)], new Vector2(x, y), Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360))));
                                    occupieds[x, y] = true;
                                }
                            }
                        }
                        else if (Random.value < (0.08f + Mathf.Clamp(0.005f * (PlayerPrefs.GetInt("curDeep") - 1), 0, 0.2f)) + (GManager.mobsGo.Count < 10 ? 0.005f : 0f)) //шанс спавна маонстра на доступной плитке 8% + x + y
                        {
                            //бросок для элитных мобов если есть определение
                            if (GManager.mobsGo.Count > 30) continue;
                            // The monster chance is 8% plus 0.5% per depth past the first, with
                            // that bonus capped at 20%, plus 0.5% while fewer than 10 monsters
                            // exist. Depth 5, for example, gives 0.08 + 0.02 + 0.005 = 10.5%. Once
                            // more than 30 monsters are tracked, the cell is skipped.
                            if (GenerateOnAnyFloor != null && GenerateOnAnyFloor.mobsList != null && GenerateOnAnyFloor.mobsList.Length > 0 && Random.value < 0.05f)
                            {
                                obj = Instantiate(GenerateOnAnyFloor.mobsList[UnityEngine.Random.Range(0, GenerateOnAnyFloor.mobsList.Length)], new Vector3(x, y), Quaternion.identity);
                            }
                            else if(monstersLevelLists.Length <= PlayerPrefs.GetInt("curDeep", 1))
                                obj = Instantiate(monstersLevelLists[monstersLevelLists.Length - 1].mobsList[Random.Range(0, monstersLevelLists[monstersLevelLists.Length - 1].mobsList.Length)], new Vector3(x, y), Quaternion.identity);
                            else
                                obj = Instantiate(monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList[Random.Range(0, monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList.Length)], new Vector3(x, y), Quaternion.identity);


                            // The offset is drawn from -16 to 9 and lowered by 3 to 5 on depth 1.
                            // Only a positive result adds to the level, so most rolls add nothing.
                            int mobLevelOffset = UnityEngine.Random.Range(-16, 10);
                            if (PlayerPrefs.GetInt("curDeep", 1) == 1)
                                mobLevelOffset -= UnityEngine.Random.Range(3,6);

                            // Level is Random.Range(1, curDungLvl) + Random.Range(0, curDungLvl /
                            // 2) + the positive offset. With curDungLvl 6, the first two terms
                            // give 1 to 5 and 0 to 2. Unity returns the minimum when min equals
                            // max, so curDungLvl 1 gives 1 + 0.
                            obj.GetComponent<Creature>().lvl = Random.Range(1, GManager.curDungLvl) + Random.Range(0, GManager.curDungLvl / 2) + (mobLevelOffset > 0 ? mobLevelOffset : 0);


                            obj.GetComponent<Creature>().Init();
                            // Each monster is recorded in mobsGo, whose count drives both the
                            // spawn-chance bonus and the cap above.
                            GManager.mobsGo.Add(obj);
                            GManager.mobsCount++;
                            occupieds[x, y] = true;
                            // obj is cleared here, so the parenting step below catches only traps,
                            // and monsters stay unparented.
                            obj = null;

                        }
                    }


                }
                if (obj != null)
                {
                    obj.transform.parent = this.transform;
                    obj = null;
                }


            }

        }
    }

    /// <summary>
    /// Places one altar at the room center and reserves the 3 by 3 block around it. Since the
    /// center is a whole number, the loops cover exactly centerX - 1 to centerX + 1.
    /// </summary>
    private void BuildAltars(Room room)
    {
        if (Altars.Length > 0)
        {
            int alt = Altars.Length == 1 ? 0 : Random.Range(0, Altars.Length);
            Instantiate(Altars[alt], room.Center, Quaternion.identity);

            for (int x = (int)room.centerX - 1; x <= room.centerX + 1; x++)
                for (int y = (int)room.centerY - 1; y <= room.centerY + 1; y++)
                    occupieds[x, y] = true;
        }
    }

    /// <summary>
    /// Gives each free cell of the room a 4% chance of a container, with the tier set by
    /// room.price: below 400 is tier 1, below 1200 is tier 2, anything else is tier 3. For example,
    /// one monster priced 300 plus two common traps totals 340 and stays tier 1.
    /// </summary>
    private void BuildEnvironment(Room room)
    {
        for (int x = room.x1; x < room.x2; x++)
        {
            for (int y = room.y1; y < room.y2; y++)
            {
                if (!occupieds[x, y]) //если не занято вообще
                {
                    if (Random.value < 0.04f) //шанс сгенерировать конт 4
                    {
                        if (room.price < 400)
                        {
                            if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x - 1, y) == Constants.TileTypes.wall) //если рядом есть стена то поставить ее на стену
                                CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                            else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y - 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                            else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x + 1, y) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                            else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y + 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                            else
                            {
                                if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.2f)
                                {
                                    CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45)); //0 45 90...315
                                }
                                else
                                {
                                    CreateContainer(destrObjects1, new Vector2(x, y), Quaternion.identity);
                                }
                            }
                                
                        }
                        else if (room.price < 1200)
                        {
                            if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x - 1, y) == Constants.TileTypes.wall) //если рядом есть стена то поставить ее на стену
                                CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                            else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y - 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                            else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x + 1, y) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                            else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y + 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                            else
                            {
                                if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.35f)
                                {
                                    CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45)); //0 45 90...315
                                }
                                else
                                {
                                    CreateContainer(destrObjects2, new Vector2(x, y), Quaternion.identity);
                                }
                            }
                                
                        }
                        else
                        {
                            if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x - 1, y) == Constants.TileTypes.wall) //если рядом есть стена то поставить ее на стену
                                CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                            else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y - 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                            else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x + 1, y) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                            else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y + 1) == Constants.TileTypes.wall)
                                CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                            else
                            {
                                if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.5f)
                                {
                                    CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45)); //0 45 90...315
                                }
                                else
                                {
                                    CreateContainer(destrObjects3, new Vector2(x, y), Quaternion.identity);
                                }
                            }
                                
                        }
                        // The cell is marked even when nothing was instantiated, matching
                        // RandomEnvironment.
                        occupieds[x, y] = true;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Picks one random prefab from the array and does nothing when the array is empty. The new
    /// object is not parented under this one.
    /// </summary>
    private void CreateContainer(GameObject[] array, Vector2 position, Quaternion rotation)
    {
        if (array.Length > 0)
        {
            int ind = array.Length > 1 ? Random.Range(0, array.Length) : 0;
            Instantiate(array[ind], position, rotation);
        }
    }

    /// <summary>
    /// Fills one room. Its center gets the stairs or the character, and each other floor cell rolls
    /// 2.5% for a trap, otherwise for a monster. In the character's room both rolls still run but
    /// place nothing, so the start room holds only the character.
    /// </summary>
    private void BuildCreatures(Room room, bool character = false, bool stairsRoom = false)
    {
        GameObject obj = null;

        int mobCounts = 0;

        for (int x = room.x1; x < room.x2; x++)
        {
            for (int y = room.y1; y < room.y2; y++)
            {

                // Centers are whole numbers, so this matches exactly one cell. In a room that is
                // neither start nor stairs, the center stays free, which lets BuildOtherForRooms
                // put an altar there.
                if (x == (int)room.centerX && y == (int)room.centerY) //если центр комнаты
                {
                    if (stairsRoom)
                    {
                        obj = Instantiate(stairs, new Vector3(x, y), Quaternion.identity);
                        occupieds[x, y] = true;
                    }
                    else if (character)
                    {
                        CreateCharacter(new Vector2(x, y));
                        occupieds[x, y] = true;
                    }
                }
                else if (floor.GetTile(x, y) == Constants.TileTypes.floor) //если просто пол
                {
                    if (Random.value <= 0.025f)
                    {
                        if (!character)
                            if (Random.value < 0.8f)
                            {
                                if (PlayerPrefs.GetInt("curDeep") > 1 || PlayerPrefs.GetInt("Endless") == 1)
                                {
                                    if (floor.GetTile(x - 1, y) == Constants.TileTypes.wall && trapsOnWalls.Length > 0)
                                        obj = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                                    else if (floor.GetTile(x, y - 1) == Constants.TileTypes.wall && trapsOnWalls.Length > 0)
                                        obj = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                                    else if (floor.GetTile(x + 1, y) == Constants.TileTypes.wall && trapsOnWalls.Length > 0)
                                        obj = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                                    else if (floor.GetTile(x, y + 1) == Constants.TileTypes.wall && trapsOnWalls.Length > 0)
                                        obj = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                                    else if(trapsObjects1.Length > 0)
                                        obj = Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)], new Vector2(x, y), Quaternion.identity);
                                }
                                else if (trapsObjects1.Length > 0)
                                    obj = Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)], new Vector2(x, y), Quaternion.identity);
                                // Adds 20 whenever this branch runs, even if no common trap prefab
                                // was available. A rare trap adds 100, but only when one is
                                // actually placed.
                                room.price += 20;
                                occupieds[x, y] = true;
                            }
                            else
                            {
                                if (PlayerPrefs.GetInt("curDeep") > 3 && trapsObjects2.Length > 0)
                                {
                                    obj = Instantiate(trapsObjects2[Random.Range(0, trapsObjects2.Length)], new Vector2(x, y), Quaternion.identity);
                                    room.price += 100;
                                    occupieds[x, y] = true;
                                }
                            }

                    }
                    else if (Random.value < (0.06f + Mathf.Clamp(0.005f * (PlayerPrefs.GetInt("curDeep") - 1), 0, 0.2f)) + (mobCounts < 3 ? 0.15f : 0f) + (GManager.mobsGo.Count < 10 ? 0.015f : 0f) && !character) //шанс спавна маонстра на доступной плитке 6
                    {
                        // The per-room cap uses integer division: maxMobsDefault 20 over 6 rooms
                        // allows 3 per room. The global cap adds curDeep / 3, so at depth 9 it is
                        // 23. The spawn chance is 6% plus the depth bonus, plus 15% until this
                        // room has 3 monsters, plus 1.5% while fewer than 10 exist in total.
                        if (mobCounts >= GenM.maxMobsDefault / rooms.Count) continue;
                        if (GManager.mobsGo.Count > GenM.maxMobsDefault + PlayerPrefs.GetInt("curDeep") / 3) continue;
                        if (GenerateOnAnyFloor != null && GenerateOnAnyFloor.mobsList != null && GenerateOnAnyFloor.mobsList.Length > 0 && Random.value < 0.05f)
                        {
                            obj = Instantiate(GenerateOnAnyFloor.mobsList[UnityEngine.Random.Range(0, GenerateOnAnyFloor.mobsList.Length)], new Vector3(x, y), Quaternion.identity);
                        }
                        else if(monstersLevelLists.Length <= PlayerPrefs.GetInt("curDeep", 1))
                            obj = Instantiate(monstersLevelLists[monstersLevelLists.Length - 1].mobsList[Random.Range(0, monstersLevelLists[monstersLevelLists.Length - 1].mobsList.Length)], new Vector3(x, y), Quaternion.identity);
                        else
                            obj = Instantiate(monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList[Random.Range(0, monstersLevelLists[PlayerPrefs.GetInt("curDeep", 1) - 1].mobsList.Length)], new Vector3(x, y), Quaternion.identity);



                        // Half the current character's level raises the top of the offset range. A
                        // level 10 character, for example, makes it -16 to 9.
                        int lvlOffset = 0;
                        if (FindObjectOfType<Character>()) lvlOffset = FindObjectOfType<Character>().lvl/2;
                        int mobLevelOffset = UnityEngine.Random.Range(-16, 5 + lvlOffset);
                        // The stairs room adds 5 to 11. Depths 1 and 2 subtract 3 to 7, and depths
                        // above 5 add 3 to 7.
                        if(stairsRoom) mobLevelOffset += UnityEngine.Random.Range(5, 12);
                        if (PlayerPrefs.GetInt("curDeep", 1) <= 2)
                            mobLevelOffset -= UnityEngine.Random.Range(3, 8);
                        else if(PlayerPrefs.GetInt("curDeep", 1) > 5)
                            mobLevelOffset += UnityEngine.Random.Range(3, 8);

                        // curDungLvl is resynced from the stored depth on every spawn.
                        GManager.curDungLvl = PlayerPrefs.GetInt("curDeep", 1);
                        // Level is curDungLvl / 3 + Random.Range(1, curDungLvl) + Random.Range(0,
                        // curDungLvl / d) + the positive offset, where d is 2 below depth 3 and 1
                        // otherwise. At depth 6 this gives 2 + (1 to 5) + (0 to 5) + the offset.
                        obj.GetComponent<Creature>().lvl = (GManager.curDungLvl/3) + Random.Range(1, GManager.curDungLvl) + Random.Range(0, GManager.curDungLvl / (PlayerPrefs.GetInt("curDeep") < 3 ? 2 : 1)) + (mobLevelOffset > 0 ? mobLevelOffset : 0);
                        // On the first depth outside endless mode, levels are clamped to 1 through
                        // 10.
                        if (GManager.curDungLvl <= 1 && PlayerPrefs.GetInt("Endless") != 1) obj.GetComponent<Creature>().lvl = Mathf.Clamp(obj.GetComponent<Creature>().lvl, 1, 10);
                        obj.GetComponent<Creature>().Init();
                        GManager.mobsGo.Add(obj);
                        GManager.mobsCount++;
                        // Reads Mob.mobPrice, so every prefab in the monster lists needs a Mob
                        // component as well as a Creature.
                        room.price += obj.GetComponent<Mob>().mobPrice; //Суммарная цена объектов в комнате
                        occupieds[x, y] = true;
                        obj = null;
                        mobCounts++;
                    }
                    


                }
                if (obj != null)
                {
                    obj.transform.parent = this.transform;
                    obj = null;
                }
            }

        }


    }

    /// <summary>
    /// Scans the full sizeX by sizeY grid and ignores occupieds. Each floor cell has a 17% chance
    /// of a decoration: wall-mounted and turned toward the first adjacent wall found (left, below,
    /// right, above), or otherwise free-standing and shifted up to half a cell on each axis.
    /// </summary>
    public void BuildDecorations()
    {
        GameObject obj = null;
        for (int x = 0; x < sizeX; x++)
            for (int y = 0; y < sizeY; y++)
            {
                if (floor.GetTile(x, y) == Constants.TileTypes.floor && Random.value < 0.17f)
                {
                    if (floor.GetTile(x - 1, y) == Constants.TileTypes.wall)
                        obj = Instantiate(decorOnWalls[Random.Range(0, decorOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                    else if (floor.GetTile(x, y - 1) == Constants.TileTypes.wall)
                        obj = Instantiate(decorOnWalls[Random.Range(0, decorOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                    else if (floor.GetTile(x + 1, y) == Constants.TileTypes.wall)
                        obj = Instantiate(decorOnWalls[Random.Range(0, decorOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                    else if (floor.GetTile(x, y + 1) == Constants.TileTypes.wall)
                        obj = Instantiate(decorOnWalls[Random.Range(0, decorOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                    else if (decorations.Length > 0)
                        obj = Instantiate(decorations[decorations.Length == 1 ? 0 : Random.Range(0, decorations.Length)], new Vector2(x+Random.Range(-0.5f, 0.5f),y+ Random.Range(-0.5f, 0.5f)), Quaternion.identity);
                    if (obj != null)
                        obj.transform.parent = this.transform;
                }
            }
    }

    /// <summary>
    /// Reuses an existing object tagged Player by moving it and re-initialising its
    /// PlayerController. Otherwise it spawns the prefab at the stored curChar index and initialises
    /// its Creature.
    /// </summary>
    public void CreateCharacter(Vector2 position)
    {
        if (GameObject.FindGameObjectWithTag("Player"))
        {
            GameObject.FindGameObjectWithTag("Player").transform.position = position;
            GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().Init();
        }
            
        else
        {
            int charInd = PlayerPrefs.GetInt("curChar");
            Debug.Log("curChar: " + charInd);
            GameObject a = Instantiate(characters[charInd], position, Quaternion.identity);
            a.GetComponent<Creature>().Init();
        }
    }

    /// <summary>
    /// Floor cells also mark the WorldGrid passage map as walkable, so InitGrid must have run
    /// first, as GenerateWalls ensures. Each tile is named after its type and coordinates, such as
    /// floor (12,7).
    /// </summary>
    private void CreateTile(int x, int y, Constants.TileTypes type)
    {
        GameObject obj = null;
        switch (type)
        {
            case Constants.TileTypes.empty:
                if (generateBackground)
                {
                    obj = Instantiate(bgObj[Random.Range(0, bgObj.Length)], new Vector2(x, y), Quaternion.identity);
                }
                break;
            case Constants.TileTypes.floor:
                GManager.WG.passageMap[x, y] = true;
                obj = Instantiate(floorObj[Random.Range(0, floorObj.Length)], new Vector2(x, y), Quaternion.identity);
                break;
            case Constants.TileTypes.wall:
                obj = Instantiate(wallsObj[Random.Range(0, wallsObj.Length)], new Vector2(x, y), Quaternion.identity);
                break;
            default: break;
        }
        if (obj != null)
        {
            obj.transform.parent = this.transform;
            obj.name = type.ToString() + " (" + x + "," + y + ")";
        }
    }


    /// <summary>
    /// Editor preview of the logical grid once a floor exists: black for empty, blue for wall, grey
    /// for any other tile type.
    /// </summary>
    void OnDrawGizmos()
    {
        if (floor != null)
            if (GenM.drawGizmos)
                for (int x = 0; x < sizeX; x++)
                {
                    for (int y = 0; y < sizeY; y++)
                    {
                        Gizmos.color = floor.GetTile(x, y) == Constants.TileTypes.empty ? Color.black : (floor.GetTile(x, y) == Constants.TileTypes.wall ? Color.blue : Color.grey);
                        Gizmos.DrawCube(new Vector2(x, y), Vector3.one);
                    }
                }

    }
}
