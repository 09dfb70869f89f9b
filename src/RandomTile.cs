/*
 * Placeholder tile that becomes a location-specific prefab. Init maps the floor name in next to a
 * map type, and Replace instantiates that map's background, wall or floor prefab, chosen by
 * tileType. The prefab gets this placeholder's position, rotation and parent, then the placeholder
 * is destroyed.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using TileTypes = Constants.TileTypes;

public class RandomTile : MonoBehaviour
{
	/// <summary>
	/// Map type set by Init. An unmatched floor name leaves its earlier value, so Replace uses
	/// that.
	/// </summary>
	GameEnums.MapTypes location;

	/// <summary>
	/// Chooses which prefab of the location set replaces this tile: background, wall or floor.
	/// </summary>
	public TileTypes tileType;

	/// <summary>
	/// Each location group has three prefabs, one per tile type; a group only needs the tile types
	/// actually used with that location.
	/// </summary>
	[Header("Catacombs")]
	public GameObject catacombsBg;
	public GameObject catacombsWall;
	public GameObject catacombsFloor;

	[Header("Crypt")]
	public GameObject cryptBg;
	public GameObject cryptWall;
	public GameObject cryptFloor;

	[Header("Prison")]
	public GameObject prisonBg;
	public GameObject prisonWall;
	public GameObject prisonFloor;

	[Header("Tomb")]
	public GameObject tombBg;
	public GameObject tombWall;
	public GameObject tombFloor;

    [Header("Tomb")]
    public GameObject waterDungBg;
    public GameObject waterDungWall;
    public GameObject waterDungFloor;

    [Header("Ruins")]
    public GameObject ruinsBg;
    public GameObject ruinsWall;
    public GameObject ruinsFloor;

    [HideInInspector]
	public string next;
	public void Init()
	{
		// For example, "floor_prisonBoss" gives PRISON, so a wall tile becomes prisonWall.
		switch (next)
		{
			case "floor_catacombs":
            case "floor_catacombsBoss":
                location = GameEnums.MapTypes.CATACOMBS;
				break;
			case "floor_crypt":
				location = GameEnums.MapTypes.CRYPT;
				break;
			case "floor_prison":
            case "floor_prisonBoss":
                location = GameEnums.MapTypes.PRISON;
				break;
			case "floor_tomb":
				location = GameEnums.MapTypes.TOMB;
				break;
            case "floor_waterDung":
            case "floor_waterDungBoss":
                location = GameEnums.MapTypes.WATERDUNG;
                break;
            case "floor_ruins":
                location = GameEnums.MapTypes.RUINs;
                break;
		}
		Replace();
	}

	/// <summary>
	/// Public, so it can also be called directly with a location already set; the placeholder is
	/// destroyed even if no prefab matched.
	/// </summary>
	public void Replace()
    {
		switch (location)
		{
			// Each location case repeats the same three-way tileType switch against its own prefab
			// group.
			case GameEnums.MapTypes.CATACOMBS:
				switch (tileType)
				{
					case TileTypes.bg:
						// Uses the placeholder's parent, so the new tile takes the placeholder's
						// place in the hierarchy.
						Instantiate(catacombsBg, transform.position, transform.rotation, transform.parent);
						break;
					case TileTypes.wall:
						Instantiate(catacombsWall, transform.position, transform.rotation, transform.parent);
						break;
					case TileTypes.floor:
						Instantiate(catacombsFloor, transform.position, transform.rotation, transform.parent);
						break;
				}
				break;
			case GameEnums.MapTypes.CRYPT:
				switch (tileType)
				{
					case TileTypes.bg:
						Instantiate(cryptBg, transform.position, transform.rotation, transform.parent);
						break;
					case TileTypes.wall:
						Instantiate(cryptWall, transform.position, transform.rotation, transform.parent);
						break;
					case TileTypes.floor:
						Instantiate(cryptFloor, transform.position, transform.rotation, transform.parent);
						break;
				}
				break;
			case GameEnums.MapTypes.PRISON:
				switch (tileType)
				{
					case TileTypes.bg:
						Instantiate(prisonBg, transform.position, transform.rotation, transform.parent);
						break;
					case TileTypes.wall:
						Instantiate(prisonWall, transform.position, transform.rotation, transform.parent);
						break;
					case TileTypes.floor:
						Instantiate(prisonFloor, transform.position, transform.rotation, transform.parent);
						break;
				}
				break;
			case GameEnums.MapTypes.TOMB:
				switch (tileType)
				{
					case TileTypes.bg:
						Instantiate(tombBg, transform.position, transform.rotation, transform.parent);
						break;
					case TileTypes.wall:
						Instantiate(tombWall, transform.position, transform.rotation, transform.parent);
						break;
					case TileTypes.floor:
						Instantiate(tombFloor, transform.position, transform.rotation, transform.parent);
						break;
				}
				break;
            // Uses the waterDung prefab group.
            case GameEnums.MapTypes.WATERDUNG:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(waterDungBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(waterDungWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(waterDungFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            // Uses the ruins prefab group.
            case GameEnums.MapTypes.RUINs:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(ruinsBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(ruinsWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(ruinsFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
        }
        // Runs after the switch, whichever case matched.
        Destroy(gameObject);
	}
}
