/*
 * Generates daily quests whose whole definition is packed into the ID string, and rebuilds Quest
 * objects from the IDs kept in the "radiantToday" pref. GenerateQuest picks a type and a target,
 * scales the goal and the gem reward with the level, and parses the built ID back through
 * LoadQuest. SendCondition reports a game event to every stored quest with the same type and
 * condition.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
    [Header("Daily quests data")]
    public string[] monsters = new string[0]; //creatureIDs to hunt
    public Mob.MobClassess[] mobClasses = { Mob.MobClassess.animal, Mob.MobClassess.undead, Mob.MobClassess.humanoid };
    public Locations[] floors = { Locations.catacombs, Locations.crypt };
    public int gemsReward = 5;
    public int gemsPerLevel = 3;

    //level 0..9 (days in a row): the goal and the gems grow with it
    public Quest GenerateQuest(int level)
    {
        // Levels are clamped, so the reward 5 + 3 × level runs from 5 to 32 gems.
        level = Mathf.Clamp(level, 0, 9);
        string condition;
        int goal;
        // Random.Range's upper bound is exclusive. With no monster IDs, only class kills or floor
        // quests can come up.
        QuestTypes type = new QuestTypes[] { QuestTypes.KILLING_MONSTERS_CLASS, QuestTypes.MOVE_TO_FLOOR, QuestTypes.KILLING_MONSTERS }[Random.Range(0, monsters.Length > 0 ? 3 : 2)];
        switch (type)
        {
            case QuestTypes.KILLING_MONSTERS:
                condition = monsters[Random.Range(0, monsters.Length)];
                // Level 0 asks for 5 kills, level 9 for 23.
                goal = 5 + 2 * level;
                break;
            case QuestTypes.KILLING_MONSTERS_CLASS:
                condition = mobClasses[Random.Range(0, mobClasses.Length)].ToString();
                // Level 0 asks for 10 class kills, level 9 for 46.
                goal = 10 + 4 * level;
                break;
            default:
                condition = floors[Random.Range(0, floors.Length)].ToString();
                // Integer division: level 0 gives 2 floors, levels 8 and 9 give 6.
                goal = 2 + level / 2;
                break;
        }
        //the id holds the quest itself: type:condition:goal:reward:number
        return LoadQuest((int)type + ":" + condition + ":" + goal + ":" + (gemsReward + gemsPerLevel * level) + ":" + Random.Range(0, 100000));
    }

    public List<Quest> GetRadiantQuestsList()
    {
        List<Quest> list = new List<Quest>();
        // IDs are separated by '*'. Empty pieces are skipped, so an unset pref gives an empty
        // list.
        foreach (string id in PlayerPrefs.GetString("radiantToday").Split('*'))
        {
            if (id != string.Empty)
            {
                list.Add(LoadQuest(id));
            }
        }
        return list;
    }

    //a kill counts one (value 0); a floor reached counts its number
    public void SendCondition(QuestTypes type, string condition, int value)
    {
        // The quests are rebuilt from the stored IDs on every call. A quest already ready is left
        // alone.
        foreach (Quest q in GetRadiantQuestsList())
        {
            if (q.QType == type && q.conditionString == condition && !q.IsReady)
            {
                if (value == 0)
                {
                    q.PlusOne();
                }
                else if (value > q.CurrentValue)
                {
                    q.SetValue(value);
                }
            }
        }
    }

    Quest LoadQuest(string id)
    {
        // Fields are type:condition:goal:reward:number. The fifth, random field is never read; it
        // only makes two otherwise equal quests unlikely to share an ID. A non-numeric field makes
        // int.Parse throw.
        string[] parts = id.Split(':');
        Quest q = ScriptableObject.CreateInstance<Quest>();
        q.name = id;
        q.questID = id;
        q.QType = (QuestTypes)int.Parse(parts[0]);
        q.conditionString = parts[1];
        q.conditionValue = int.Parse(parts[2]);
        q.rewardValue = int.Parse(parts[3]);
        q.rewardStr = "gems";
        q.daily = true;
        q.InitBaseDescr();
        return q;
    }
}
