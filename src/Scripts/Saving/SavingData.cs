/*
 * Copies chosen PlayerPrefs progress into a SavingDataClass snapshot and back, kept as save.json
 * under the persistent data path or as the Play Games saved game "save". MakeData gathers the
 * existing int and string prefs with a timestamp. Apply writes a snapshot back, only for keys on
 * the expected lists, and then saves PlayerPrefs. Cloud calls run in callbacks and report through
 * the saveComplete and isCloudDataLoaded flags, not return values. The int key list depends on the
 * day's quest IDs, so both directions rebuild it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;

//The player's progress (PlayerPrefs) kept in a local save file and in the cloud (Play Games saved games)
[CreateAssetMenu(fileName = "Save", menuName = "Saving/Save")]
public class SavingData : ScriptableObject
{
    [Header("Progress keys ({0} - for each class 0..5)")]
    public string[] intKeys;
    /// <summary>
    /// Like intKeys, an entry with {0} expands to six keys; for example, "key{0}" becomes key0 to
    /// key5.
    /// </summary>
    public string[] stringKeys;

    [HideInInspector]
    public bool saveComplete;
    [HideInInspector]
    public bool isCloudDataLoaded;
    private SavingDataClass cloudData;

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    //the local save, or null
    public static SavingDataClass GetDATA
    {
        get
        {
            // The file is read again on every access; nothing is cached.
            if (!File.Exists(FilePath))
                return null;
            return JsonUtility.FromJson<SavingDataClass>(File.ReadAllText(FilePath));
        }
    }

    public void CreateSave()
    {
        // Overwrites any earlier save.json with a fresh snapshot.
        File.WriteAllText(FilePath, JsonUtility.ToJson(MakeData()));
    }

    public void LoadData()
    {
        // A missing file leaves PlayerPrefs untouched, since Apply ignores null.
        Apply(GetDATA);
    }

    public void SaveDataCloud()
    {
        // Reset so callers can poll it. It turns true only after a successful commit and stays
        // false if opening or committing fails.
        saveComplete = false;
        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(MakeData()));
        // The metadata update is empty, so only the data bytes change.
        OpenCloud((client, game) => client.CommitUpdate(game, new SavedGameMetadataUpdate.Builder().Build(), bytes,
            (status, meta) => saveComplete = status == SavedGameRequestStatus.Success));
    }

    //load: also restore it into PlayerPrefs
    public void LoadDataCloud(bool load)
    {
        // It turns true only after a successful, non-empty read has been parsed. A failed or empty
        // read leaves it false.
        isCloudDataLoaded = false;
        OpenCloud((client, game) => client.ReadBinaryData(game, (status, bytes) =>
        {
            if (status != SavedGameRequestStatus.Success || bytes == null || bytes.Length == 0)
                return;
            cloudData = JsonUtility.FromJson<SavingDataClass>(Encoding.UTF8.GetString(bytes));
            // With load false, the data is only cached in cloudData for GetDATA_Cloud.
            if (load)
                Apply(cloudData);
            isCloudDataLoaded = true;
        }));
    }

    //the cloud save read so far (null until it is loaded)
    public SavingDataClass GetDATA_Cloud()
    {
        // This may return null or an older copy, because the read it starts finishes later in a
        // callback.
        if (!isCloudDataLoaded)
            LoadDataCloud(false);
        return cloudData;
    }

    void OpenCloud(Action<ISavedGameClient, ISavedGameMetadata> then)
    {
        // Activate is called on every request before the saved game client is used.
        ISavedGameClient client = PlayGamesPlatform.Activate().SavedGame;
        client.OpenWithAutomaticConflictResolution("save", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            (status, game) =>
            {
                if (status == SavedGameRequestStatus.Success)
                    then(client, game);
                else
                    Debug.Log("Cloud save: " + status);
            });
    }

    SavingDataClass MakeData()
    {
        SavingDataClass data = new SavingDataClass();
        // Local time, split into separate fields.
        DateTime now = DateTime.Now;
        data.date_day = now.Day;
        data.date_month = now.Month;
        data.date_year = now.Year;
        data.date_hour = now.Hour;
        data.date_minute = now.Minute;
        data.guildLvl = PlayerPrefs.GetInt("guildLvl");

        // A key is taken only if PlayerPrefs has it and the snapshot does not yet hold it, so a
        // name that appears twice, such as a location and an item, is stored once.
        List<string> ints = IntKeys(PlayerPrefs.GetString("radiantToday"));
        foreach (string key in ints)
        {
            if (PlayerPrefs.HasKey(key) && !data.intKeys.Contains(key))
            {
                data.intKeys.Add(key);
                data.intValues.Add(PlayerPrefs.GetInt(key));
            }
        }
        foreach (string key in Expand(stringKeys))
        {
            if (PlayerPrefs.HasKey(key))
            {
                data.stringKeys.Add(key);
                data.stringValues.Add(PlayerPrefs.GetString(key));
            }
        }
        return data;
    }

    //the int keys a save holds: the listed ones, the locations, the quests of that day and the items
    List<string> IntKeys(string radiantToday)
    {
        List<string> ints = Expand(intKeys);
        // Each location adds two keys, "<name>" and "<name>Endless".
        foreach (string loc in Enum.GetNames(typeof(Locations)))
        {
            ints.Add(loc);
            ints.Add(loc + "Endless");
        }
        // Each of the day's quest IDs adds "<id>_value". An empty pref still adds the single key
        // "_value".
        foreach (string id in radiantToday.Split('*'))
            ints.Add(id + "_value");
        // Needs a Resources prefab named ItemsDB with an ItemsDataBase whose listed arrays are
        // set; otherwise this throws. Each item's Name becomes an int key.
        ItemsDataBase db = (Resources.Load("ItemsDB") as GameObject).GetComponent<ItemsDataBase>();
        foreach (SO_Item[] list in new SO_Item[][] { db.usableItems, db.passiveItems, db.defaultItems, db.equipmentHead, db.equipmentBody,
            db.equipmentWeapon_WARRIOR, db.equipmentWeapon_ARCHER, db.equipmentWeapon_WIZARD, db.equipmentWeapon_HUNTER, db.equipmentWeapon_BERSERKER,
            db.equipmentWeapon_NECROMANCER, db.equipmentSecondWeapon_WARRIOR, db.equipmentSecondWeapon_ARCHER, db.equipmentSecondWeapon_WIZARD,
            db.equipmentSecondWeapon_HUNTER, db.equipmentSecondWeapon_NECROMANCER })
            foreach (SO_Item item in list)
                ints.Add(item.Name);
        return ints;
    }

    static List<string> Expand(string[] keys)
    {
        List<string> result = new List<string>();
        foreach (string key in keys)
        {
            // Keys with {0} become six keys for classes 0 to 5 through string.Format; other keys
            // stay as they are, in order.
            if (key.Contains("{0}"))
                for (int c = 0; c < 6; c++)
                    result.Add(string.Format(key, c));
            else
                result.Add(key);
        }
        return result;
    }

    void Apply(SavingDataClass data)
    {
        if (data == null)
            return;
        // The int key list is rebuilt from the snapshot's own radiantToday, so quest progress keys
        // match the quests that were saved, not the current ones.
        int today = data.stringKeys.IndexOf("radiantToday");
        List<string> ints = IntKeys(today < 0 ? string.Empty : data.stringValues[today]);
        List<string> strings = Expand(stringKeys);
        // Keys that are not on the current lists are ignored.
        for (int i = 0; i < data.intKeys.Count; i++)
            if (ints.Contains(data.intKeys[i]))
                PlayerPrefs.SetInt(data.intKeys[i], data.intValues[i]);
        for (int i = 0; i < data.stringKeys.Count; i++)
            if (strings.Contains(data.stringKeys[i]))
                PlayerPrefs.SetString(data.stringKeys[i], data.stringValues[i]);
        // Writes PlayerPrefs to disk now rather than when the application quits.
        PlayerPrefs.Save();
    }
}
