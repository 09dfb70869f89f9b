/*
 * Trigger zone that gives creatures outside parentFaction the debuff effect when they enter and
 * skips any that already have it. With removeOnExit it takes the debuff away when they leave. When
 * the zone is destroyed it clears the debuff from matching creatures nearby.
 */
using UnityEngine;

public class DeBuffZone : MonoBehaviour
{
    public Debuff effect;
    public bool removeOnExit;
    public GameEnums.Factions parentFaction;

    public void Init()
    {
        // Replaces the inspector-assigned effect with a new Debuff built from it, so Init must run
        // before creatures enter.
        effect = new Debuff(effect);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Creature>() && collision.GetComponent<Creature>().faction != parentFaction && !collision.GetComponent<Creature>().BuffsContains(effect))
        {
            collision.GetComponent<Creature>().AddEffect(effect, true);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (removeOnExit && collision.GetComponent<Creature>() && collision.GetComponent<Creature>().faction != parentFaction && collision.GetComponent<Creature>().BuffsContains(effect))
        {
            collision.GetComponent<Creature>().RemoveEffect(effect);
        }
    }

    private void OnDestroy()
    {
        // Cleanup uses a fixed 1.6-unit circle rather than the trigger's shape, so affected
        // creatures farther away keep the debuff.
        Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 1.6f);
        if (colls.Length > 0)
        {
            foreach (var c in colls)
            {
                if (c.GetComponent<Creature>() && c.GetComponent<Creature>().faction != parentFaction && c.GetComponent<Creature>().BuffsContains(effect))
                {
                    c.GetComponent<Creature>().RemoveEffect(effect);
                }
            }
        }
    }
}
