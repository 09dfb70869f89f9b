/*
 * Adds a minimap icon prefab as a child of this object when a GameManager exists. The saved detail
 * option "bld_map" and the object's minimap type decide whether the icon is created. Higher option
 * values show more object types and tint enemies by XP or level and containers by price. A
 * customColor other than white overrides any tint.
 */
using UnityEngine;

public class MinimapTarget : MonoBehaviour
{
    public enum MinimapTypes { floor, environment, enemy, character, friendly }
    public GameObject MinimapIcon;

    public Color customColor = Color.white;
    public MinimapTypes minimapType;

    SpriteRenderer _minimapIcon;
    GameManager GM;

    void Start()
    {
        GM = FindObjectOfType<GameManager>();
        if (GM)
        {
            UpdateIcon();
        }
    }

    void UpdateIcon()
    {
        // Detail levels: 1 shows floor, characters and friendlies; 2 adds enemies; 3 adds
        // environment; 4 tints enemies; 5 tints containers.
        int MiniMapOption = PlayerPrefs.GetInt("bld_map", 1);
        if (MiniMapOption < 1)
        {
            MiniMapOption = 1;
        }
        // No icons are made on boss arenas, ambush and shop locations, or without a prefab.
        if (MiniMapOption == 0 || !MinimapIcon || GM.BossArena || GM.location == Locations._ambush || GM.location == Locations._shop)
        {
            return;
        }

        switch (minimapType)
        {
            case MinimapTypes.floor:
            case MinimapTypes.character:
            case MinimapTypes.friendly:
                CreateIcon();
                break;
            case MinimapTypes.enemy:
                if (MiniMapOption >= 2)
                {
                    CreateIcon();
                    _minimapIcon.color = minimapType == MinimapTypes.enemy ? Color.red : Color.magenta;
                }
                // At option 4 or higher, the icon already exists from the option 2 branch.
                if (MiniMapOption >= 4 && GetComponentInChildren<Mob>())
                {
                    if (GetComponentInChildren<Mob>().mobPriority == Mob.MobPriority.normal)
                    {
                        // Normal mobs are tinted red by XP_price / 500, so XP 250 gives 0.5. Other
                        // mobs are tinted green by lvl / 100.
                        _minimapIcon.color = new Color(Mathf.Clamp01(GetComponentInChildren<Mob>().XP_price / 500f), 0.1f, 0f);
                    }
                    else
                    {
                        _minimapIcon.color = new Color(0f, Mathf.Clamp01(GetComponentInChildren<Mob>().lvl / 100f), 0.2f);
                    }
                }
                break;
            case MinimapTypes.environment:
                if (MiniMapOption >= 3)
                {
                    CreateIcon();
                }
                if (MiniMapOption >= 5 && GetComponentInChildren<Container>())
                {
                    // Containers are tinted blue by price / 1000, clamped to 1.
                    _minimapIcon.color = new Color(0f, 0.1f, Mathf.Clamp01(GetComponentInChildren<Container>().price / 1000f));
                }
                break;
            default:
                break;
        }

        if (_minimapIcon && customColor != Color.white)
        {
            _minimapIcon.color = customColor;
        }
    }

    void CreateIcon()
    {
        // Makes CreateIcon safe to call repeatedly: only one icon child is ever created.
        if (!_minimapIcon)
        {
            _minimapIcon = Instantiate(MinimapIcon, transform.position, transform.rotation, transform).GetComponent<SpriteRenderer>();
        }
    }
}
