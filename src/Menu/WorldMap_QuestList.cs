/*
 * Rebuilds the world map quest list. It destroys every existing child of QuestList_Parent, then
 * instantiates one prefab item for each radiant quest whose IsReady is false and passes that quest
 * to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMap_QuestList : MonoBehaviour
{
	public GameObject QuestItem_Prefab;
	public Transform QuestList_Parent;
	private List<Quest> quests;

    public void Start()
    {
        Initialize();
    }


    public void Initialize()
    {
        quests = FindObjectOfType<QuestManager>().GetRadiantQuestsList();

        if (QuestList_Parent.childCount > 0)
        {
            // Counts down from the last child. Destroy takes effect at frame end, so childCount
            // does not change while the loop runs.
            for (int i = QuestList_Parent.childCount - 1; i >= 0; i--)
            {
                Destroy(QuestList_Parent.GetChild(i).gameObject);
            }
        }

        foreach (Quest q in quests)
        {
            if (q.IsReady == false)
            {
                Instantiate(QuestItem_Prefab, QuestList_Parent).GetComponent<WorldMap_QuestItem>().Set(q);
            }
        }
    }
}
