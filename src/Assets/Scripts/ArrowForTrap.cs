/*
 * A trap projectile that flies along its local right axis and plays a sound when enabled. When it
 * touches a trigger it damages a Creature or Container, spawns particles, plays a destroy sound
 * and deactivates itself for reuse.
 */
using UnityEngine;

public class ArrowForTrap : MonoBehaviour {

    public bool             exploration = false;

    public GameObject       DestroyParticles;
    public AudioClip        initSound;
    public AudioClip        destroySound;

    public int              damage = 1;
    public float            speed = 1;

    Rigidbody2D             rigid;
    SFXController           SFX;

    void Awake() {
        rigid = GetComponent<Rigidbody2D>();
        SFX = FindObjectOfType<SFXController>();
    }

    void OnEnable() {
        if (SFX && initSound) { SFX.PlaySFX(initSound, transform.position); }
    }

    void FixedUpdate() {
        // Velocity is reassigned every physics step, so any outside push is overwritten and speed
        // is scaled by the fixed step length.
        rigid.velocity = transform.right * speed * Time.fixedDeltaTime;
    }

    void OnTriggerEnter2D(Collider2D coll) {
        if (coll.GetComponent<Creature>()) {
            coll.GetComponent<Creature>().SetDamage(damage, 1, true, null, false, false, null);
            if (exploration) {
                // With exploration on, every other Creature within radius 1 of the arrow takes
                // half damage by integer division, so damage 1 gives 0 and damage 3 gives 1.
                Collider2D[] findEnemies = Physics2D.OverlapCircleAll(transform.position, 1f);
                foreach (Collider2D e in findEnemies) {
                    if (e.GetComponent<Creature>() && e != coll) {
                        e.GetComponent<Creature>().SetDamage(damage/2, 1, true, null, false, false, null);
                    }
                }
            }
        } else if (coll.GetComponent<Container>()) {
            coll.GetComponent<Container>().SetDamage(1, true);
        } else if (coll.GetComponent<ArrowForTrap>()) {
            // Arrows that meet each other stay alive; any other collider, scenery included, falls
            // through to destruction.
            return;
        }
        if (DestroyParticles) { Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 2f); }
        if (SFX && destroySound) { SFX.PlaySFX(destroySound, transform.position); }
        gameObject.SetActive(false);
    }
}
