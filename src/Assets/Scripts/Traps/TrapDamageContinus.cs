/*
 * Damages a creature or a container that stays in the trigger, at most once every timeCD seconds.
 */
using UnityEngine;

public class TrapDamageContinus : MonoBehaviour
{
    float nextDamageTime;
    public float timeCD= 0.2f;
    public float damage = 0.3f;
    private void OnEnable()
    {
        // Resetting this makes the first contact after enabling hit at once.
        nextDamageTime = 0;
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (Time.time > nextDamageTime)
        {
            // A container takes damage unchanged when it is below 1, otherwise a third of it; for
            // example, 3 becomes 1.
            if (collision.GetComponent<Creature>())
                collision.GetComponent<Creature>().SetDamage(damage, 1, true, null, false, false);
            else
            if (collision.GetComponent<Container>())
                collision.GetComponent<Container>().SetDamage(damage < 1 ? damage : damage / 3, true);
            // The cooldown is shared, so one hit blocks damage to every other collider until it
            // ends.
            nextDamageTime = Time.time + timeCD;
        }
    }
}
