using UnityEngine;
using UnityEngine.SceneManagement;

//Builds the floor when its scene starts, or restores the floor a resumed run was saved on
public class GenerationManager : MonoBehaviour
{
    public Generation GEN;

    [Header("Floor")]
    public int width = 40;
    public int height = 40;
    public int roomsCount = 8; //0: a floor laid out by hand (arena, camp)
    public int roomsOffset = 2;
    public int failsMax = 200;
    public int maxMobsDefault = 20;
    public GameEnums.MapTypes mapType;

    [Header("Scene")]
    public Color cameraAmbient;
    public Vector3 customCharacterPosition; //the hero's place on a floor laid out by hand
    public bool drawGizmos;

    [System.Serializable]
    public class Seed //what a floor was built from (PlayerPrefs "SeedJSON")
    {
        public string loc;
        public int deep;
        public int seed;
    }

    void Awake()
    {
        if (!GEN)
            GEN = GetComponent<Generation>();
        GEN.Init();
        GameManager GM = GetComponentInParent<GameManager>();
        if (GM.BossArena || roomsCount == 0)
        {
            if (!GM.BossArena) //the arena's grid is made by GameManager
                GM.GetComponent<WorldGrid>().GenerateGrid(0, 0, GEN.sizeX, GEN.sizeY);
            GEN.CreateCharacter(customCharacterPosition);
            return;
        }

        string scene = SceneManager.GetActiveScene().name;
        int deep = PlayerPrefs.GetInt("curDeep", 1);
        DungeonSaving DS = GM.GetComponent<DungeonSaving>();
        Seed seed = PlayerPrefs.HasKey("SeedJSON") ? JsonUtility.FromJson<Seed>(PlayerPrefs.GetString("SeedJSON")) : null;
        // A run resumes only when the saved seed matches this scene and depth and a save exists.
        // Otherwise a new seed is drawn.
        bool resume = seed != null && seed.loc == scene && seed.deep == deep && DS && DS.HaveSave();
        if (!resume)
        {
            seed = new Seed();
            seed.loc = scene;
            seed.deep = deep;
            // The upper bound is exclusive, so the seed lies in 0..int.MaxValue-1.
            seed.seed = Random.Range(0, int.MaxValue);
        }
        PlayerPrefs.SetString("loc", scene);
        // The seed is stored before generation, so a save made on this floor can rebuild the same
        // walls.
        PlayerPrefs.SetString("SeedJSON", JsonUtility.ToJson(seed));

        // Seeding right before GenerateWalls makes the walls reproducible. Any Random call
        // inserted between the two would change a resumed floor's layout.
        Random.InitState(seed.seed);
        GEN.GenerateWalls();
        if (resume)
        {
            // Order is floor, then hero, then objects.
            DS.LoadFloor();
            GEN.CreateCharacter(Vector2.zero);
            DS.LoadObjects();
        }
        else
        {
            GEN.BuildOtherForRooms();
        }
    }
}
