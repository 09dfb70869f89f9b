/// <summary>
/// Lists the two currencies the game counts: gold and gems.
/// </summary>
public enum MoneyType
{
    Gold,
    Gems
}
