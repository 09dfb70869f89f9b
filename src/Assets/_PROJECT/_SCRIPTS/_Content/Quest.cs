/*
 * Defines a quest asset whose progress counter is saved in PlayerPrefs under questID + "_value",
 * while the bare questID key holds the status that QuestList writes. InitBaseDescr builds and
 * caches a localized goal text, and Description appends counter and target to it; before
 * InitBaseDescr runs the cache is null and only the counter suffix appears. SetValue and PlusOne
 * write the counter and then refresh the linked follow-list row, and DeleteQuest wipes both keys.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using SmartLocalization;

[CreateAssetMenu(menuName = "Quests/-QuestObj")]
public class Quest : ScriptableObject
{
    [Header("Description")]
    public string questID;
    public Sprite icon;

    public QuestTypes QType;
    // KILLING_MONSTERS, KILLING_MONSTERS_CLASS, FIND_ITEM, MOVE_TO_FLOOR, TELL_WITH_NPC
    [Header("Condition")]
    public string conditionString;
    public int conditionValue;
    public bool daily;

    [Header("Reward")]
    public bool instantReward;
    public string rewardStr;
    public int rewardValue;

    public GameObject followedListItem;

    private string baseDescr;

    public string Description()
    {
        string result = baseDescr;

        // Counted quest types get a progress suffix: with conditionValue 10 and a stored counter
        // of 3 the result is the cached text plus " (3/10)"; floor and NPC quests show no counter.
        if (QType != QuestTypes.MOVE_TO_FLOOR && QType != QuestTypes.TELL_WITH_NPC)
        {
            result += " (" + CurrentValue + "/" + conditionValue + ")";
        }

        return result;
    }

    public int CurrentValue
    {
        get
        {
            // A missing key reads as 0, so a quest with no saved progress counts from zero.
            return PlayerPrefs.GetInt(questID + "_value");
        }
    }

    public void InitBaseDescr()
    {
        baseDescr = string.Empty;
        // The text is the localized "questUI_<type>1" string, the target count, then
        // "questUI_<type>2"; the switch adds the quoted localized target name.
        baseDescr += LanguageManager.Instance.GetTextValue("questUI_" + QType.ToString() + "1") + " " + conditionValue + LanguageManager.Instance.GetTextValue("questUI_" + QType.ToString() + "2") + " ";

        switch (QType)
        {
            case QuestTypes.KILLING_MONSTERS:
                baseDescr += '"' + LanguageManager.Instance.GetTextValue("mobName_" + conditionString) + '"';
                break;
            case QuestTypes.KILLING_MONSTERS_CLASS:
                baseDescr += '"' + LanguageManager.Instance.GetTextValue("mobClass_" + conditionString) + '"';
                break;
            case QuestTypes.FIND_ITEM:
                baseDescr += '"' + LanguageManager.Instance.GetTextValue("trash_" + conditionString) + '"';
                break;
            case QuestTypes.MOVE_TO_FLOOR:
                baseDescr += '"' + LanguageManager.Instance.GetTextValue("locations_" + conditionString) + '"';
                break;
            case QuestTypes.TELL_WITH_NPC:
                break;
        }
    }

    public string Reward
    {
        get
        {
            string result = string.Empty;


            return result;
        }
    }

    public bool IsReady
    {
        get
        {
            if (CurrentValue >= conditionValue)
                return true;
            else
                return false;
        }
    }

    public void CheckQuest()
    {
        if (CurrentValue >= conditionValue)
        {
            if (instantReward)
            {
                // The reward is added to the integer stored under the key named by rewardStr,
                // starting from 0 if that key is unset.
                PlayerPrefs.SetInt(rewardStr, PlayerPrefs.GetInt(rewardStr) + rewardValue);
            }
        }
    }

    public void SetValue(int value)
    {
        PlayerPrefs.SetInt(questID + "_value", value);

        UpdateFollowed();
    }

    public void PlusOne()
    {
        PlayerPrefs.SetInt(questID + "_value", PlayerPrefs.GetInt(questID + "_value") + 1);
        UpdateFollowed();
    }

    public void UpdateFollowed()
    {
        if (followedListItem)
        {
            followedListItem.GetComponentInChildren<UnityEngine.UI.Text>().text = Description();
            // The row must have a first child with its own first child; that grandchild is shown
            // only while the quest is ready.
            followedListItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(IsReady);
        }
    }

    public void DeleteQuest()
    {
        // Clearing the status key makes GetInt return 0 again, which lets QuestList.AddQuest
        // accept the quest anew.
        PlayerPrefs.DeleteKey(questID);
        PlayerPrefs.DeleteKey(questID + "_value");
    }
}
