//The names are also localization keys: itemClass_<name>
public enum ItemsClasses
{
    Usable, Melee, Distance, Shield, Arrow, Book, Armor, Helmet, Amulet, Ring, Trash,
    _OBLIVION, _OBLIVIONGREAT, _ADD_XP, _ADD_XP_GREAT
}

//Index of InventoryManager.QualitiesColors and a loot price multiplier
public enum Qualities
{
    COMMON, UNCOMMON, RARE, EPIC, LEGENDARY
}

//Slot count of the inventory (rows of 4)
public enum InventorySize
{
    /// <summary>
    /// ItemDrop casts this to int and adds inv_mod to get the slot limit.
    /// </summary>
    small = 8, middle = 12, large = 16, veryLarge = 20, giant = 24
}

//Set by the weapon and hero data
public enum WeaponTypes
{
}
