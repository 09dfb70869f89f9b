//The names are also scene suffixes (floor_<name>), PlayerPrefs and localization keys (locations_<name>)
public enum Locations
{
    catacombs, catacombsBoss, crypt, prison, prisonBoss, tomb, waterDung, waterDungBoss, ruins, altarBoss, town, _shop, _ambush, _treasury
}
