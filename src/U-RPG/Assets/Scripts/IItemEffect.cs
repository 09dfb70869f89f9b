/// <summary>
/// An effect holding an integer Value, run by calling UseEffect.
/// </summary>
public interface IItemEffect {
    int Value { get; set; }
    void UseEffect();
}
