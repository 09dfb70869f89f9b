/// <summary>
/// Enumerations for creature factions and map types.
/// </summary>
public static class GameEnums
{
	public enum Factions
	{
		Human,
		HumanNoFriendly,
		Friendly,
		Enemy
	}

	public enum MapTypes
	{
		CATACOMBS,
		CRYPT,
		PRISON,
		TOMB,
		WATERDUNG,
		RUINs
	}
}

public static class Constants
{
	public enum TileTypes
	{
		empty,
		floor,
		wall,
		/// <summary>
		/// bg shares empty's value, so the two compare equal.
		/// </summary>
		bg = empty
	}
}
