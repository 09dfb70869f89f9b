/*
 * Shows the tab at the given index and hides the rest. An index out of range hides them all.
 */
using UnityEngine;

public class WorldMap_Tabs : MonoBehaviour
{
    public GameObject[] tabs;

    public void SelectTab(int index)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].SetActive(i == index);
        }
    }
}
