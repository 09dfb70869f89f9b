/*
 * Runs the quest journal screen: it rebuilds quest buttons from QuestList, shows details of the
 * quest picked through SelectQuest, and keeps up to three followed quests. Start finds QuestList
 * before anything reads it, then loads buttons, restores followed quests from the keys
 * "questInList0" to "questInList2", clears the selection and redraws the follow panel. The follow
 * button toggles the selected quest in those slots and saves each change at once, and
 * UpdateFollowedQuests redraws rows and the button label after every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestManagerUI : MonoBehaviour
{
    [Header("UI - Objects")]
    public Transform MainQuestsContainer;
    public Transform RadiantQuestsContainer;
    public GameObject QuestButton_Prefab;
    public GameObject QuestListItem_Prefab;

    [Header("UI - Quest Description")]
    public Text QuestTitle;
    public Text QuestGoal;
    public Text QuestReward;
    public Text QuestDescription;
    public GameObject FollowButton;

    [Header("UI - Followed Quests")]
    [SerializeField]
    Text[] questTexts = new Text[3];
    /// <summary>
    /// Null marks a free slot; slot i is saved under "questInList" + i.
    /// </summary>
    Quest[] questItems = new Quest[3];

    QuestList QL;
    public Quest selected;
    bool isEmpty;

    // Start is called before the first frame update
    void Start()
    {
        questItems = new Quest[3];
        QL = FindObjectOfType<QuestList>();
        LoadQuestsUI();
        LoadFollowedQuests();
        SelectQuest(null);
        UpdateFollowedQuests();
    }

    private void LoadQuestsUI()
    {
        QL.LoadRadiantQuests();
        //LOAD MAIN QUESTS

        if (MainQuestsContainer.childCount > 0)
            for (int i = MainQuestsContainer.childCount - 1; i >= 0; i--)
            {
                // Old buttons are cleared so a repeated load does not duplicate them; Destroy
                // takes effect at the end of the frame.
                Destroy(MainQuestsContainer.GetChild(i).gameObject);
            }

        if (RadiantQuestsContainer.childCount > 0)
            for (int i = RadiantQuestsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(RadiantQuestsContainer.GetChild(i).gameObject);
            }

        if (QL.questsMain.Count > 0)
        {
            foreach (var item in QL.questsMain)
            {
                Instantiate(QuestButton_Prefab, MainQuestsContainer).GetComponent<QuestButton>().SetQuest(item);
            }
        }

        //LOAD RADIANT QUESTS

        if (QL.questsRadiant.Count > 0)
        {
            foreach (var item in QL.questsRadiant)
            {
                Instantiate(QuestButton_Prefab, RadiantQuestsContainer).GetComponent<QuestButton>().SetQuest(item);
            }
        }
    }

    private void LoadFollowedQuests()
    {
        foreach (var item in QL.questsMain)
        {
            // An empty saved string means the slot is free and never matches; the else-if chain
            // puts a quest in the first slot whose saved ID equals its questID.
            if (PlayerPrefs.GetString("questInList0") != string.Empty && PlayerPrefs.GetString("questInList0") == item.questID)
                questItems[0] = item;
            else if (PlayerPrefs.GetString("questInList1") != string.Empty && PlayerPrefs.GetString("questInList1") == item.questID)
                questItems[1] = item;
            else if (PlayerPrefs.GetString("questInList2") != string.Empty && PlayerPrefs.GetString("questInList2") == item.questID)
                questItems[2] = item;
        }
        // Daily quests are matched after main ones and overwrite a slot if both lists hold the
        // same ID.
        foreach (var item in QL.questsRadiant)
        {
            if (PlayerPrefs.GetString("questInList0") != string.Empty && PlayerPrefs.GetString("questInList0") == item.questID)
                questItems[0] = item;
            else if (PlayerPrefs.GetString("questInList1") != string.Empty && PlayerPrefs.GetString("questInList1") == item.questID)
                questItems[1] = item;
            else if (PlayerPrefs.GetString("questInList2") != string.Empty && PlayerPrefs.GetString("questInList2") == item.questID)
                questItems[2] = item;
        }
    }

    /// <summary>
    /// Toggles the selected quest among the three slots, scanning from slot 0. With slots [A,
    /// empty, empty] and B selected, slot 0 holds another quest so the scan continues, slot 1 takes
    /// B and "questInList1" is saved as B's ID. Selecting A then clears slot 0 and its key. With
    /// all slots full of other quests, nothing changes.
    /// </summary>
    public void ButtonFollowThisQuest()
    {
        isEmpty = false;
        if (questItems[0])
            print("selected: " + '"' + selected.questID + '"' + "\n" + "questItems[0]: " + '"' + questItems[0].questID + '"');
        for (int i = 0; i < 3; i++)
        {
            // A free slot is skipped when the quest is already followed further on, so the scan
            // reaches that later slot and clears it instead.
            if (questItems[i] == null && !FollowedContains(selected))
            {
                questItems[i] = selected;//follow it
                PlayerPrefs.SetString("questInList" + i, questItems[i].questID);

                print("index " + i + " is null, break");
            }
            else
            {
                if (questItems[i] != null && string.Equals(questItems[i].questID, selected.questID))//selected contains here
                {
                    questItems[i] = null;
                    PlayerPrefs.SetString("questInList" + i, string.Empty);

                    print("index " + i + " equals himself, break");
                }
                else
                {
                    print("continue... [" + i + "]");
                    continue;
                }
            }
            isEmpty = true;
            break;
        }
        UpdateFollowedQuests();
    }

    public void UpdateFollowedQuests()
    {
        for (int i = 0; i < questItems.Length; i++)
        {
            // The ready marker sits at the first child's first child of each row, the same layout
            // Quest.UpdateFollowed expects.
            questTexts[i].transform.parent.gameObject.SetActive(questItems[i] != null);
            if (questItems[i] != null)
            {
                questTexts[i].text = questItems[i].Description();
                questTexts[i].transform.parent.GetChild(0).GetChild(0).gameObject.SetActive(questItems[i].IsReady);
            }
        }

        // With no selection FollowedContains returns false, so the label shows the follow text.
        if (FollowedContains(selected))
        {
            FollowButton.GetComponentInChildren<Text>(true).text = SmartLocalization.LanguageManager.Instance.GetTextValue("questFollowOFF");
        }
        else
        {
            FollowButton.GetComponentInChildren<Text>(true).text = SmartLocalization.LanguageManager.Instance.GetTextValue("questFollowON");
        }
    }

    private bool FollowedContains(Quest q)
    {
        if (q != null)
            for (int i = 0; i < questItems.Length; i++)
            {
                // Quests are compared by questID, so a different asset with the same ID counts as
                // followed.
                if (questItems[i] != null && questItems[i].questID == q.questID)
                {
                    return true;
                }
            }
        return false;
    }

    public void SelectQuest(Quest q)
    {
        // A null selection empties the detail texts and hides the follow button, so
        // ButtonFollowThisQuest is not reachable through it without a selection.
        if (q == null)
        {
            QuestTitle.text = string.Empty;
            QuestGoal.text = string.Empty;
            QuestReward.text = string.Empty;
            QuestDescription.text = string.Empty;
            FollowButton.SetActive(false);
            return;
        }
        QuestTitle.text = SmartLocalization.LanguageManager.Instance.GetTextValue("questType_" + q.QType.ToString());
        QuestGoal.text = "<color=#FFB900FF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("quest_GOAL") + "</color>" + q.Description();
        QuestReward.text = "<color=#FFB900FF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("quest_REWARD") + "</color> +" + q.rewardValue + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_" + q.rewardStr);
        // Daily quests show hours left in the day as 24 minus the current local hour: at 15:40
        // this gives 9, just after midnight 24.
        if (q.daily)
            QuestDescription.text = "<color=#FFB900FF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("quest_DESCRIPTION") +
                "</color>" + SmartLocalization.LanguageManager.Instance.GetTextValue("quest_DAILY")
                + " " + (24 - System.DateTime.Now.Hour) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_hours") + ")";
        else
            QuestDescription.text = "<color=#FFB900FF>" + SmartLocalization.LanguageManager.Instance.GetTextValue("quest_DESCRIPTION") + "</color>" + q;
        FollowButton.SetActive(true);
        this.selected = q;
        // Redrawing here keeps the follow button label in step with the new selection.
        UpdateFollowedQuests();
    }
}
