/*
 * Keeps targetsList of creature transforms inside this 2D trigger. With an ArrowController, only
 * creatures of another faction are listed; without one, every creature is.
 */
using System.Collections.Generic;
using UnityEngine;

public class RangeTrigger : MonoBehaviour {
    public ArrowController AC;
    GameEnums.Factions faction;
    public List<Transform> targetsList = new List<Transform>();

    /// <summary>
    /// Faction comes from a parent Creature, else from AC.parent.
    /// </summary>
    private void Awake() {
        if(GetComponentInParent<Creature>()) {
            faction = GetComponentInParent<Creature>().faction;
        } else if(AC) {
            faction = AC.parent;
        }
    }

    void OnTriggerEnter2D(Collider2D coll) {
        if(!coll.GetComponent<Creature>())
            return;

        if(!targetsList.Contains(coll.transform)) {
            if(AC == null || coll.GetComponent<Creature>().faction != faction) {
                targetsList.Add(coll.transform);
            }
        }
        UpdateList();
    }

    void OnTriggerExit2D(Collider2D coll) {
        if(targetsList.Contains(coll.transform))
            targetsList.Remove(coll.transform);
        UpdateList();
    }

    /// <summary>
    /// Iterates backwards so RemoveAt does not skip entries, and drops destroyed or inactive
    /// transforms.
    /// </summary>
    public void UpdateList() {
        if(targetsList.Count > 0)
            for(int i = targetsList.Count - 1; i >= 0; i--) {
                if(targetsList[i] == null || !targetsList[i].gameObject.activeInHierarchy)
                    targetsList.RemoveAt(i);
            }
    }
}
