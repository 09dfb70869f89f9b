/*
 * Shop interaction. It is usable only while the NPC under the same root is Human. It turns the
 * parent Controller to face the creature in range, and on use opens GameManager's sell screen.
 */
using UnityEngine;

public class UO_Shop : IUO
{
    private GameManager GM;
    private Controller ctrl;
    private NPC npc;
    public override void Initialize()
    {
        GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
        ctrl = GetComponentInParent<Controller>();
        npc = transform.root.GetComponentInChildren<NPC>();
    }
    
    public override bool Condition(Creature t)
    {
        return (npc.faction == GameEnums.Factions.Human);
    }

    public override void OnStay()
    {
        if (target != null && ctrl != null)
            ctrl.Rotate(target.transform.position - transform.parent.position, false);
    }

    public override void OnUse()
    {
        GM.DisplaySell();
    }
}
