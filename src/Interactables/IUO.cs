/*
 * Base for interactable behaviours. It holds the creature in range as target, calls OnStay on each
 * physics step while one is set, and leaves the other hooks for subclasses.
 */
using UnityEngine;
[System.Serializable] [SerializeField]
public class IUO : MonoBehaviour, IUObject
{
    private Creature _creature;
    public UsableObject UO;

    public Creature target
    {
        get { return _creature; }
        set { _creature = value; }
    }

    private void FixedUpdate()
    {
        if (_creature != null)
            OnStay();
    }
    public virtual void Initialize() { }

    /// <summary>
    /// The default accepts any creature, including null.
    /// </summary>
    public virtual bool Condition(Creature t) { return true; }

    public virtual void OnStay() { }

    public virtual void OnUse() { }

    public virtual void OnExit() { }
}
