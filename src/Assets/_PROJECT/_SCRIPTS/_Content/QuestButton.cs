/*
 * Shows one quest as a selectable button with icon, title and either its progress text or the
 * localized done text, refreshed on enable and whenever SetQuest assigns a quest; clicking passes
 * the quest to QuestManagerUI.SelectQuest.
 */
using UnityEngine;
using UnityEngine.UI;

using SmartLocalization;

public class QuestButton : MonoBehaviour
{
    public Image Icon;
    public Text Title;
    public Text Description;

    public Quest quest;

    [Tooltip("KILLING_MONSTERS, KILLING_MONSTERS_CLASS, FIND_ITEM, MOVE_TO_FLOOR, TELL_WITH_NPC")]
    public Sprite[] defaultIcons = new Sprite[5];

    private void OnEnable()
    {
        UpdateDescription();
    }

    public void SetQuest(Quest q)
    {
        quest = q;
        UpdateDescription();
    }

    private void UpdateDescription()
    {
        if (quest)
        {
            if (quest.daily)
            {
                // The enum's integer value indexes defaultIcons, so the array must follow the
                // QuestTypes declaration order listed in the tooltip.
                Icon.sprite = defaultIcons[(int)quest.QType];
                Title.text = LanguageManager.Instance.GetTextValue("questType_" + quest.QType.ToString());
            }
            else
            {
                Icon.sprite = quest.icon;
                Title.text = "NO TRANSLATE";
            }

            if (quest.IsReady)
            {
                Description.text = LanguageManager.Instance.GetTextValue("questDONE");
            }
            else
            {
                Description.text = quest.Description();
            }
        }
    }

    public void SelectQuestButton()
    {
        FindObjectOfType<QuestManagerUI>().SelectQuest(quest);
    }
}
