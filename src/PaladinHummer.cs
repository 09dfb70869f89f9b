/*
 * Boss hammer projectile that targets the Character when enabled. While time is under timeToActive
 * it chases either the live position or the position captured at enable. Afterwards it flies back
 * to parent. Within sqrt(0.5) ≈ 0.71 units it notifies BossAI_Paladin and deactivates itself. The
 * TimedDamage coroutine advances time by 0.3 every 0.3 s and damages everything nearby, while
 * touching the trigger deals a separate hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaladinHummer : MonoBehaviour
{
    public Transform hummer, parent;
    public GameEnums.Factions targetFaction;
    public float timeToActive;

    public bool follow;
    
    Rigidbody2D rigid;

    Vector3 targetPos;
    Transform targetTransform;

    float time;

    void OnEnable()
    {
        targetTransform = FindObjectOfType<Character>().transform;
        targetPos = targetTransform.position;
        time = 0;
        if (rigid == null)
        {
            rigid = GetComponent<Rigidbody2D>();
        }

        StartCoroutine(TimedDamage());
    }

    void Update()
    {
        if (time < timeToActive)
        {
            if (follow)
            {
                // Speed scales with distance times deltaTime, so the hammer slows as it closes in.
                rigid.velocity = (targetTransform.position - transform.position) * 65 * Time.deltaTime;
            }
            else
            {
                rigid.velocity = (targetPos - transform.position) * 120 * Time.deltaTime;
            }
        }
        else
        {
            rigid.velocity = (parent.position - transform.position) * 150 * Time.deltaTime;
            if ((parent.position - transform.position).sqrMagnitude < 0.5f)
            {
                StopCoroutine(TimedDamage());
                parent.GetComponent<BossAI_Paladin>().HummerSkillEvent();
                gameObject.SetActive(false);
            }
        }

        // Spins the hammer by 45 degrees every frame, regardless of frame rate.
        hummer.Rotate(hummer.forward, 45f);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        SendDamage(collision, 3f);
    }

    void SendDamage(Collider2D c, float damage)
    {
        // Only creatures of targetFaction take damage, while any Container loses one hit.
        if (c.GetComponent<Creature>() && c.GetComponent<Creature>().faction == targetFaction)
        {
            c.GetComponent<Creature>().SetDamage(damage, 1);
        }
        else if (c.GetComponent<Container>())
        {
            c.GetComponent<Container>().SetDamage(1);
        }
    }

    IEnumerator TimedDamage()
    {
        while (gameObject.activeInHierarchy)
        {
            // Caps the active phase at 10; with ticks of 0.3, time passes 10 after 34 ticks, about
            // 10.2 s.
            if(timeToActive > 10)
            {
                timeToActive = 10;
            }
            // Each tick deals 0.5 to everything within 1.45 units.
            Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 1.45f);
            foreach (Collider2D c in colls)
            {
                SendDamage(c, 0.5f);
            }

            time += 0.3f;
            yield return new WaitForSeconds(0.3f);
        }
    }
}
