/*
 * Stores the owning faction and damage passed to Init in private fields.
 */
using UnityEngine;

public class ParticleTrigger : MonoBehaviour
{
    private GameEnums.Factions parent;
    private float damage;

    public void Init(GameEnums.Factions parent, float damage)
    {
        this.parent = parent;
        this.damage = damage;
    }
}
