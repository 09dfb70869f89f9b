/// <summary>
/// Body equipment that adds Armor and Speed to ItemEquip.
/// </summary>
public class ItemBody : ItemEquip
{
    public int Armor;
    public float Speed;
}
