/*
 * Keeps the main and daily quest lists and their saved status, stored in PlayerPrefs under each
 * questID: 0 means not taken, a daily quest stores its target count and a main quest stores 1.
 * AddQuest registers and announces a new quest, CheckQuests copies taken quests into caller lists,
 * LoadRadiantQuests merges in QuestManager's daily quests when a daily list is saved, and
 * CheckQuestsList orders quests into three follow slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestList : MonoBehaviour
{
    public List<Quest> questsMain;

    public List<Quest> questsRadiant;

    public List<Quest> questsMainList;

    SFXController SFX;

    [Header("Effects")]
    public AudioClip GetMainQuest;
    public AudioClip GetRadiantQuest;

    private void Awake()
    {
        SFX = FindObjectOfType<SFXController>();
    }

    public void AddQuest(Quest q)
    {
        // Any nonzero status blocks re-adding the quest until Quest.DeleteQuest clears the key.
        if (PlayerPrefs.GetInt(q.questID) == 0)
        {
            if (q.daily)
            {
                questsRadiant.Add(q);

                PlayerPrefs.SetInt(q.questID, q.conditionValue);
                PlayerPrefs.SetInt(q.questID + "_reward", q.rewardValue);
                FindObjectOfType<GameManager>().ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("questGet1") + " \"" + q.Description() + "\"", GetRadiantQuest);
            }
            else
            {
                questsMain.Add(q);

                PlayerPrefs.SetInt(q.questID, 1);//1 - quest is follower from quest manager
                FindObjectOfType<GameManager>().ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("questGet1") + " \"" + SmartLocalization.LanguageManager.Instance.GetTextValue(q.questID) + "\"", GetMainQuest);
            }
        }
    }

    public void CheckQuests(ref List<Quest> main, ref List<Quest> radiant)
    {
        foreach (var quest in questsMain)
        {
            if(PlayerPrefs.GetInt(quest.questID) > 0)
            {
                main.Add(quest);
            }
        }
        foreach (var quest in questsRadiant)
        {
            if(PlayerPrefs.GetInt(quest.questID) > 0)
            {
                // The saved target is written back onto the asset, so Description and IsReady use
                // the stored count.
                quest.conditionValue = PlayerPrefs.GetInt(quest.questID);
                radiant.Add(quest);
            }
        }
    }

    public void LoadRadiantQuests()
    {
        if(PlayerPrefs.GetString("radiantToday") != string.Empty)
        {
            foreach (Quest q in FindObjectOfType<QuestManager>().GetRadiantQuestsList())
            {
                bool notListed = true;
                // Duplicates are detected by questID, not by reference.
                foreach (Quest q2 in questsRadiant)
                {
                    if(q.questID == q2.questID)
                    {
                        notListed = false;
                        break;
                    }
                }
                if(notListed)
                    questsRadiant.Add(q);
            }
        }
    }

    public Quest[] CheckQuestsList(List<Quest> main, List<Quest> radiant)
    {
        Quest[] quests = new Quest[3];
        int place = 0;

        foreach (var quest in main)
        {
            // An "_inList" value of 1, 2 or 3 picks slot 0, 1 or 2; 0 (unset) or any other value
            // leaves the quest out, and daily quests run second so they replace a main quest saved
            // for the same slot. Unfilled slots stay null.
            place = PlayerPrefs.GetInt(quest.questID + "_inList");
            if (place == 1)
                quests[0] = quest;
            else if (place == 2)
                quests[1] = quest;
            else if (place == 3)
                quests[2] = quest;
        }
        foreach (var quest in radiant)
        {
            place = PlayerPrefs.GetInt(quest.questID + "_inList");
            if (place == 1)
                quests[0] = quest;
            else if (place == 2)
                quests[1] = quest;
            else if (place == 3)
                quests[2] = quest;
        }



        return quests;
    }
}
