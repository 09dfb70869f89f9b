/*
 * Fills one quest entry on the world map with a type icon, a localized type title, the description
 * and the reward text.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class WorldMap_QuestItem : MonoBehaviour {
    [Tooltip ("KILLING_MONSTERS, KILLING_MONSTERS_CLASS, FIND_ITEM, MOVE_TO_FLOOR, TELL_WITH_NPC")]
    public Sprite [] defaultIcons = new Sprite[5];
    public Image icon;
    public Text title, description, reward;
    public void Set(Quest quest) {
        // The quest type's integer value indexes defaultIcons, so the icons must follow the
        // tooltip's order.
        icon.sprite = defaultIcons[(int)quest.QType];
        title.text = LanguageManager.Instance.GetTextValue("questType_" + quest.QType.ToString());
        description.text = quest.Description();
        reward.text = "+" + quest.rewardValue.ToString();
    }
}
