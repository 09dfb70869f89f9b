using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules the jobs rest on: a kill advances only the quests for that monster, the generated floor.
public class LogicTests
{
    /// <summary>
    /// A rat of the animal class matches neither skeleton kills nor undead kills, so every quest
    /// must stay at 0 even though both conditions are sent.
    /// </summary>
    [Fact]
    public void KillOfAnotherMonsterAdvancesNoQuest()
    {
        World.Reset();
        QuestManager qm = TodaysQuests();

        Kill(qm, Monster("rat", Mob.MobClassess.animal));

        Assert.All(qm.GetRadiantQuestsList(), q => Assert.Equal(0, q.CurrentValue));
    }

    [Fact]
    public void FloorCellsAreAllReachableFromTheHerosRoomAndWalled()
    {
        World.Reset();
        GameObject root = Kit.Obj("GameManager", null, typeof(FloorOnlyGameManager), typeof(WorldGrid));
        // Kept inactive: GenerationManager.Awake would go on to place the hero, mobs and loot from their prefabs.
        GameObject holder = Kit.Obj("Generation", root.transform);
        holder.SetActive(false);
        var gen = holder.AddComponent<ProbedGeneration>();
        var gm = holder.AddComponent<GenerationManager>();
        // A 24 by 24 grid with four rooms. The check below needs more than one room, so that paths
        // between rooms are tested.
        gm.width = gm.height = 24;
        gm.roomsCount = 4;
        gen.floorObj = new[] { new GameObject("floorTile") };
        gen.wallsObj = new[] { new GameObject("wallTile") };

        gen.Init();
        gen.GenerateWalls();

        Floor map = gen.Map;
        bool[,] reached = Reach(map, (int)gen.HeroSpot.x, (int)gen.HeroSpot.y);
        Assert.True(gen.RoomCount > 1);
        for (int x = 0; x < map.GetWidth(); x++)
            for (int y = 0; y < map.GetHeight(); y++)
            {
                bool isFloor = map.GetTile(x, y) == Constants.TileTypes.floor;
                // The grid's passage map must mark exactly the floor cells as walkable, no more
                // and no fewer.
                Assert.Equal(isFloor, root.GetComponent<WorldGrid>().passageMap[x, y]);
                if (!isFloor) continue;
                Assert.True(reached[x, y], "unreachable floor cell " + x + "," + y);
                // All eight neighbours of a floor cell, diagonals too, must be floor or wall,
                // never empty.
                for (int i = -1; i <= 1; i++)
                    for (int j = -1; j <= 1; j++)
                        Assert.NotEqual(Constants.TileTypes.empty, map.GetTile(x + i, y + j));
            }
    }

    // Today's three quests as BaseManager makes them; any kill quest is for skeletons or the undead.
    static QuestManager TodaysQuests()
    {
        var qm = Kit.Obj<QuestManager>("QuestManager");
        qm.monsters = new[] { "skeleton" };
        qm.mobClasses = new[] { Mob.MobClassess.undead };
        var ids = new List<string>();
        for (int j = 0; j < 3; j++) ids.Add(qm.GenerateQuest(0).questID);
        // The ids are stored '*'-separated under radiantToday, e.g. "a*b*c" for ids a, b and c.
        PlayerPrefs.SetString("radiantToday", string.Join("*", ids));
        return qm;
    }

    static Mob Monster(string id, Mob.MobClassess mobClass)
    {
        var mob = Kit.Obj<Mob>(id);
        mob.creatureID = id;
        mob.mobClass = mobClass;
        return mob;
    }

    // What GameManager.CheckMobsOnFloor tells the quests of a kill.
    static void Kill(QuestManager qm, Mob mob)
    {
        // One kill sends two conditions: the creature id, and the class as its enum name, e.g.
        // "animal".
        qm.SendCondition(QuestTypes.KILLING_MONSTERS, mob.creatureID, 0);
        qm.SendCondition(QuestTypes.KILLING_MONSTERS_CLASS, mob.mobClass.ToString(), 0);
    }

    // Flood fill over the floor cells (4 ways, as creatures walk the grid) from one cell.
    static bool[,] Reach(Floor map, int x0, int y0)
    {
        var seen = new bool[map.GetWidth(), map.GetHeight()];
        var todo = new Stack<(int x, int y)>();
        todo.Push((x0, y0));
        while (todo.Count > 0)
        {
            var (x, y) = todo.Pop();
            // The tile test runs first, so seen is indexed only for floor cells. A cell pushed
            // twice is skipped the second time.
            if (map.GetTile(x, y) != Constants.TileTypes.floor || seen[x, y]) continue;
            seen[x, y] = true;
            todo.Push((x + 1, y)); todo.Push((x - 1, y)); todo.Push((x, y + 1)); todo.Push((x, y - 1));
        }
        return seen;
    }

    // The floor's GameManager without the rest of its scene (UI, camera, music): the generator uses only its WG.
    class FloorOnlyGameManager : GameManager
    {
        void Awake() { }
    }

    // Generation with its map and rooms in view; BuildOtherForRooms puts the hero in the middle of the first room.
    class ProbedGeneration : Generation
    {
        public Floor Map => floor;
        public int RoomCount => rooms.Count;
        public Vector2 HeroSpot => rooms[0].Center;
    }
}
