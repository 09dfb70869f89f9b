/// <summary>
/// Interactable contract: target creature, condition check, and stay, use and exit hooks.
/// </summary>
public interface IUObject
{
    Creature target { get; set; }
    void Initialize();
    bool Condition(Creature t);
    void OnStay();
    void OnUse();
    void OnExit();
}
