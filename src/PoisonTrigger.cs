/*
 * Poison trigger. Each frame a Character or a Mob whose class is listed in classes stays inside,
 * it receives AttackDebuff through AddPoison.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoisonTrigger : MonoBehaviour
{
    public List<Mob.MobClassess> classes;
    public Debuff AttackDebuff;
    public float damage = 5;
    public float time = 1;

    void Update()
    {
        
    }

    public void Init(float _dmg, float _time, bool defaultTargets = true)
    {
        damage = _dmg;
        time = _time;
        // Init replaces the list, so classes set in the inspector are discarded. AddClass calls
        // after Init append to the new list.
        classes = new List<Mob.MobClassess>();
        if (defaultTargets)
        {
            // With defaultTargets, the animal, humanoid and mutant classes are listed.
            AddClass(Mob.MobClassess.animal);
            AddClass(Mob.MobClassess.humanoid);
            AddClass(Mob.MobClassess.mutant);
        }
    }

    public void AddClass(Mob.MobClassess mobClass)
    {
        classes.Add(mobClass);
    }

    void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.GetComponent<Creature>())
        {
            if (coll.GetComponent<Character>() || classes.Contains(coll.GetComponent<Mob>().mobClass))
            {
                coll.GetComponent<Creature>().AddPoison(AttackDebuff);
            }     
        }    
    }
}
