/*
 * Drives one reward row on the base menu: Initialize lays the row out by whether the quest is
 * ready, fills its texts and keeps the quest, which GetReward then needs. GetReward removes the
 * quest from the saved daily list, spawns reward gems through BaseManager, clears the quest's
 * saved keys and destroys the row.
 */
using UnityEngine;

public class QuestBaseMenuButton : MonoBehaviour
{
    public GameObject checkmark;
    public UnityEngine.UI.Text questDescription;
    public GameObject getRewardButton;
    public UnityEngine.UI.Text rewardValue;
    public UnityEngine.UI.Image rewardIcon;

    Quest q;

    public Vector2 minDescrPosition;
    public Vector2 maxDescrPosition;

    public GameObject FloatGemPREFAB;

    public void Initialize(Quest q)
    {
        if (q.IsReady)
        {
            checkmark.SetActive(true);
            getRewardButton.SetActive(true);
            // In each layout vector, x sets the left offset and y sets the width; the vertical
            // offset and height are kept.
            questDescription.rectTransform.offsetMin = new Vector2(minDescrPosition.x, questDescription.rectTransform.offsetMin.y);
            questDescription.rectTransform.sizeDelta = new Vector2(minDescrPosition.y, questDescription.rectTransform.sizeDelta.y);
        }
        else
        {
            checkmark.SetActive(false);
            getRewardButton.SetActive(false);
            questDescription.rectTransform.offsetMin = new Vector2(maxDescrPosition.x, questDescription.rectTransform.offsetMin.y);
            questDescription.rectTransform.sizeDelta = new Vector2(maxDescrPosition.y, questDescription.rectTransform.sizeDelta.y);
        }
        questDescription.text = q.Description();
        rewardValue.text = "+" + q.rewardValue.ToString();
        this.q = q;
    }

    public void GetReward()
    {
        string radiants = PlayerPrefs.GetString("radiantToday");
        string[] ids = radiants.Split('*');
        string newRadiants = string.Empty;

        // "radiantToday" is a '*'-separated ID list: "a*b*" splits into "a", "b" and "", so
        // removing "a" rebuilds "b*" and empty pieces are dropped.
        foreach (string st in ids)
        {
            if (st != q.questID && st != string.Empty)
            {
                newRadiants += st + "*";
            }
        }
        PlayerPrefs.SetString("radiantToday", newRadiants);

        transform.SetParent(null);
        FindObjectOfType<BaseManager>().GemsSpawn(FloatGemPREFAB, (Vector2)getRewardButton.GetComponent<RectTransform>().position, q.rewardValue);
        q.DeleteQuest();
        Destroy(gameObject);
    }
}
