/*
 * Saves and restores a dungeon floor as four JSON files under the persistent data folder.
 * SaveFloor reads the player, equipment, inventory and every SavingObject in the scene into Dung
 * records and writes them out. LoadFloor reads the files back into fields and sets the location
 * and map type. LoadObjects then uses those fields to rebuild the player, objects, mobs and items.
 * HaveSave reports whether a full set of files exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class DungeonSaving : MonoBehaviour {
    GameManager GM;
    GenerationManager Gen;

    public Dung dung;
    public List<DungItem> inv;

    List<DungObject> objects;
    List<DungMob> mobs;

    //FOR SAVE
    public bool HaveSave() {
        // A save counts only when all four files exist, since LoadFloor reads each one: _data0
        // holds the Dung record, _data1 objects, _data2 mobs and _data3 inventory.
        return File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data0.json")) &&
             File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data1.json")) &&
             File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data2.json")) &&
             File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data3.json"));
    }
    /// <summary>
    /// Fills dung, objects, mobs and inv from disk; LoadObjects reads these fields, so this must
    /// run first on the same component.
    /// </summary>
    public void LoadFloor() {
        //General
        string filePath = Path.Combine(Application.persistentDataPath + "/data/", "_data0.json");
        string rawdata = Encoding.UTF8.GetString(File.ReadAllBytes(filePath));
        dung = (Dung)JsonUtility.FromJson(rawdata, typeof(Dung));
        Debug.Log("LoadFloor starting...");
        //Items
        filePath = Path.Combine(Application.persistentDataPath + "/data/", "_data1.json");
        rawdata = Encoding.UTF8.GetString(File.ReadAllBytes(filePath));
        objects = new List<DungObject>(JsonHelper.FromJson<DungObject>(rawdata));
        //Mobs
        filePath = Path.Combine(Application.persistentDataPath + "/data/", "_data2.json");
        rawdata = Encoding.UTF8.GetString(File.ReadAllBytes(filePath));
        mobs = new List<DungMob>(JsonHelper.FromJson<DungMob>(rawdata));
        //Inventory
        filePath = Path.Combine(Application.persistentDataPath + "/data/", "_data3.json");
        rawdata = Encoding.UTF8.GetString(File.ReadAllBytes(filePath));
        inv = new List<DungItem>(JsonHelper.FromJson<DungItem>(rawdata));

        // The manager references are found lazily on first use, and LoadObjects and SaveFloor
        // repeat the same lookup.
        if (!GM) {
            GM = FindObjectOfType<GameManager>();
        }
        if (!Gen) {
            Gen = FindObjectOfType<GenerationManager>();
        }
        // The saved ints are cast straight back to the enums, so they depend on the enum values
        // keeping their numbers.
        GM.location = (Locations)dung.location;
        Gen.mapType = (GameEnums.MapTypes)dung.locationGen;

    }
    /// <summary>
    /// Applies the loaded state in order: player transform and stats, equipment, world objects,
    /// mobs, then inventory.
    /// </summary>
    public void LoadObjects() {
        if (!GM) {
            GM = FindObjectOfType<GameManager>();
        }
        if (!GM.playerChar) {
            GM.playerChar = FindObjectOfType<PlayerController>().GetComponent<Character>();
        }
        Debug.Log("LoadObjects starting...");
        GM.playerChar.transform.position = dung.position;
        GM.playerChar.transform.rotation = dung.rotation;
        GM.playerChar.FullHP = false;
        GM.playerChar.checkPet = dung.petAlive;
        GM.playerChar.HP_cur = dung.hp_cur;
        GM.playerChar.ST_cur = dung.mp_cur;
        GM.playerChar.xp_cur = dung.xp_cur;
        GM.playerChar.inv_mod = dung.inv_mod;
        // An unequipped slot is saved as null, which JsonUtility writes as an object with default
        // fields, so it comes back here with an empty path and is skipped.
        if (!string.IsNullOrEmpty(dung.head.path)) {
            GM.Inventory.EquipItem(Resources.Load<SO_ItemHead>(dung.head.path));
        }
        if (!string.IsNullOrEmpty(dung.body.path)) {
            GM.Inventory.EquipItem(Resources.Load<SO_ItemBody>(dung.body.path));
        }
        if (!string.IsNullOrEmpty(dung.weapon.path)) {
            GM.Inventory.EquipItem(Resources.Load<SO_ItemWeapon>(dung.weapon.path));
        }
        if (!string.IsNullOrEmpty(dung.shieldWeapon.path)) {
            GM.Inventory.EquipItem(Resources.Load<SO_ItemWeapon>(dung.shieldWeapon.path));
        }
        // A saved shield is not equipped when the character class is BERSERKER.
        if (!string.IsNullOrEmpty(dung.shield.path) && GM.playerChar.charClass != CharacterClasses.BERSERKER) {
            GM.Inventory.EquipItem(Resources.Load<SO_ItemShield>(dung.shield.path));
        }
        // Drop entries are rebuilt through the item's CreateDrop and given its Icon sprite; other
        // entries are instantiated from the prefab path, the Vector2 position placing them at z =
        // 0.
        foreach (DungObject p in objects) {
            if (p.drop) {
                GameObject obj = Resources.Load<SO_Item>(p.path).CreateDrop(p.position);
                obj.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<SO_Item>(p.path).Icon;
            }
            else {
                Instantiate(Resources.Load(p.path), p.position, p.rotation);
            }
        }
        foreach (DungMob pm in mobs) {
            GameObject obj = Instantiate(Resources.Load(pm.path), pm.position, pm.rotation) as GameObject;
            obj.GetComponent<Creature>().lvl = pm.lvl;
            obj.GetComponent<Creature>().FullHP = false;
            // HP_cur is set after Init, so any value Init assigns is replaced by the saved health;
            // each mob is also added to GM.mobsGo and counted.
            obj.GetComponent<Creature>().Init();
            obj.GetComponent<Creature>().HP_cur = pm.hp_cur;
            GM.mobsGo.Add(obj);
            GM.mobsCount++;
        }
        // With no mobs on the floor the player is healed to full, e.g. HP_cur 12 of HP_max 40
        // becomes 40.
        if (GM.mobsCount == 0 && GM.playerChar.HP_cur < GM.playerChar.HP_max) {
            GM.playerChar.HP_cur = GM.playerChar.HP_max;
        }
        // Each entry adds count separate items, one AddItem call per unit, e.g. a count of 3 gives
        // three calls; entries whose path no longer loads an SO_Item are skipped.
        foreach (DungItem t in inv) {
            if (Resources.Load<SO_Item>(t.path)) {
                for (int i = t.count; i >= 1; i--) {
                    GM.playerChar.AddItem(Resources.Load<SO_Item>(t.path), null, false);
                }
            }
        }
        Debug.Log("LoadObjects finished");
    }

    /// <summary>
    /// Captures the current floor into dung, objects, mobs and inv, then writes the four files,
    /// creating the data folder first when it is absent.
    /// </summary>
    public void SaveFloor() {
        if (!GM) {
            GM = FindObjectOfType<GameManager>();
        }
        if (!Gen) {
            Gen = FindObjectOfType<GenerationManager>();
        }
        if (!GM.playerChar) {
            GM.playerChar = FindObjectOfType<PlayerController>().GetComponent<Character>();
        }
        //General
        dung = new Dung();
        dung.location = (int)GM.location;
        dung.locationGen = (int)Gen.mapType;
        // Stats are truncated to int, so fractions are lost: 0.6 HP becomes 0, which the next
        // check raises to 1 so the player does not load at zero health.
        dung.hp_cur = (int)GM.playerChar.HP_cur;
        //If save and die
        if (dung.hp_cur == 0) {
            dung.hp_cur = 1;
        }
        dung.mp_cur = (int)GM.playerChar.ST_cur;
        dung.xp_cur = (int)GM.playerChar.xp_cur;
        dung.position = GM.playerChar.transform.position;
        dung.rotation = GM.playerChar.transform.rotation;
        dung.inv_mod = GM.playerChar.inv_mod;
        dung.petAlive = ((PlayerController)GM.playerChar.ctrl).HasOwnPet();
        //Inventory
        inv = new List<DungItem>();
        //Find all object within dungeon
        SavingObject[] savingObjects = FindObjectsOfType<SavingObject>();
        objects = new List<DungObject>();
        mobs = new List<DungMob>();
        // Each SavingObject is sorted by its components: a Creature becomes a mob with level and
        // float health; an ItemDrop holding an item becomes a drop entry keyed by that item's
        // savingObjectPath; anything else keeps its own prefab path.
        foreach (SavingObject g in savingObjects) {
            if (g.GetComponent<Creature>()) {
                mobs.Add(new DungMob(g.transform, g.path, g.GetComponent<Creature>().lvl, g.GetComponent<Creature>().HP_cur));
            }
            else {
                if (g.GetComponent<ItemDrop>() && g.GetComponent<ItemDrop>().item) {
                    objects.Add(new DungObject(g.transform, g.GetComponent<ItemDrop>().item.savingObjectPath, true));
                }
                else {
                    objects.Add(new DungObject(g.transform, g.path));
                }
            }
        }
        //Checking for null references in inventory items / Save stack count of SO_ItemUsable
        foreach (SO_Item n in GM.playerChar.inventory) {
            // Null slots and items without a savingObjectPath are left out; usable items keep
            // their stack count, others are saved with count 1.
            if (n != null && !string.IsNullOrEmpty(n.savingObjectPath)) {
                if (n is SO_ItemUsable) {
                    inv.Add(new DungItem(n.savingObjectPath, ((SO_ItemUsable)n).count));
                }
                else {
                    inv.Add(new DungItem(n.savingObjectPath, 1));
                }
            }
        }
        //Equipment
        dung.head = (GM.playerChar.Head != null) ? new DungItem(GM.playerChar.Head.savingObjectPath, 1) : null;
        dung.body = (GM.playerChar.Body != null) ? new DungItem(GM.playerChar.Body.savingObjectPath, 1) : null;
        dung.weapon = (GM.playerChar.Weapon != null) ? new DungItem(GM.playerChar.Weapon.savingObjectPath, 1) : null;
        dung.shieldWeapon = (GM.playerChar.ShieldWeapon != null) ? new DungItem(GM.playerChar.ShieldWeapon.savingObjectPath, 1) : null;
        dung.shield = (GM.playerChar.Shield != null) ? new DungItem(GM.playerChar.Shield.savingObjectPath, 1) : null;
        // All JSON is built before any file is written, and the general record _data0 is written
        // last, after the three lists.
        string objectsJson = JsonHelper.ToJson<DungObject>(objects.ToArray());
        string inventoryJson = JsonHelper.ToJson<DungItem>(inv.ToArray());
        string mobsJson = JsonHelper.ToJson<DungMob>(mobs.ToArray());
        string dungJson = JsonUtility.ToJson(dung);
        string filePath = Path.Combine(Application.persistentDataPath + "/data/", "_data1.json");
        if (!Directory.Exists(Application.persistentDataPath + "/data/"))
            Directory.CreateDirectory(Application.persistentDataPath + "/data/");
        File.WriteAllBytes(filePath, Encoding.UTF8.GetBytes(objectsJson));
        filePath = Path.Combine(Application.persistentDataPath + "/data/", "_data2.json");
        File.WriteAllBytes(filePath, Encoding.UTF8.GetBytes(mobsJson));
        filePath = Path.Combine(Application.persistentDataPath + "/data/", "_data3.json");
        File.WriteAllBytes(filePath, Encoding.UTF8.GetBytes(inventoryJson));
        filePath = Path.Combine(Application.persistentDataPath + "/data/", "_data0.json");
        File.WriteAllBytes(filePath, Encoding.UTF8.GetBytes(dungJson));
        Debug.Log("Path: " + filePath);
    }
}
