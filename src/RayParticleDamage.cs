/*
 * When its particles hit an object carrying a Creature or Container, it calls SetDamage on that
 * object with damage.
 */
using UnityEngine;

public class RayParticleDamage : MonoBehaviour
{
    public GameEnums.Factions targets;
    public float damage;

    private void OnParticleCollision(GameObject other)
    {
        if (other.GetComponent<Creature>() || other.GetComponent<Container>())
        {
            // SendMessage reaches every component on the object that has a SetDamage method.
            other.SendMessage("SetDamage", damage);
        }
    }
}
