/*
 * Switches between the Opened and Closed objects on each use unless needKey is set. While a
 * creature stays near a locked door, the door keeps reporting its linked UsableObject to
 * GameManager.CheckIUO.
 */
using UnityEngine;

public class UO_Door : IUO
{
    private bool opened;

    public bool needKey;

    public GameObject Opened;
    public GameObject Closed;

    private GameManager GM;

    public override void Initialize()
    {
        GM = FindObjectOfType<GameManager>();
    }

    public override bool Condition(Creature t)
    {
        return !needKey;
    }

    public override void OnStay()
    {
        // Condition ignores its argument, so null is enough here.
        if (!Condition(null))
            GM.CheckIUO(UO);
    }

    public override void OnUse()
    {
        if (needKey == false)
        {
            opened = !opened;
            UpdateDoor();
        }
    }

    public void UpdateDoor()
    {
        Opened.SetActive(opened);
        Closed.SetActive(!opened);
    }
}
