/*
 * Adds speed per second to ST_cur of each Creature staying in its trigger.
 */
using UnityEngine;

public class ManaRegen : MonoBehaviour
{
    public float speed;

    void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.GetComponent<Creature>())
        {
            coll.GetComponent<Creature>().ST_cur += Time.deltaTime * speed;
        }
    }
}
