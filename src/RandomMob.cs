/*
 * Placeholder that becomes a random mob. Init maps the floor name in next to a map type, and
 * Replace spawns a random prefab from that map's list. The new mob's level is raised by the saved
 * realDeep depth, it is aimed at the player and registered with the GameManager, then the
 * placeholder destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomMob : MonoBehaviour
{
    /// <summary>
    /// Map type chosen by Init. An unmatched name leaves whatever value it already had.
    /// </summary>
    GameEnums.MapTypes location;

    public List<GameObject> catacombsMobs;
    public List<GameObject> cryptMobs;
    public List<GameObject> prisonMobs;
    public List<GameObject> tombMobs;
    public List<GameObject> waterDungMobs;
    public List<GameObject> ruinsMobs;

    [HideInInspector]
    public string next;
    public void Init()
    {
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
    private void Replace()
    {
        AIController ai = null;
        switch (location)
        {
            case GameEnums.MapTypes.CATACOMBS:
                // Each list used needs at least one prefab; Random.Range with ints excludes Count,
                // so any index picked is valid.
                ai = Instantiate(catacombsMobs[Random.Range(0, catacombsMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case GameEnums.MapTypes.PRISON:
                ai = Instantiate(prisonMobs[Random.Range(0, prisonMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case GameEnums.MapTypes.CRYPT:
                ai = Instantiate(cryptMobs[Random.Range(0, cryptMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case GameEnums.MapTypes.TOMB:
                ai = Instantiate(tombMobs[Random.Range(0, tombMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case GameEnums.MapTypes.WATERDUNG:
                ai = Instantiate(waterDungMobs[Random.Range(0, waterDungMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case GameEnums.MapTypes.RUINs:
                ai = Instantiate(ruinsMobs[Random.Range(0, ruinsMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
        }
        // Level bonus is realDeep × 0.8–1.2, truncated toward zero; for example, realDeep 10 adds
        // between 8 and 12, and 11.9 becomes 11.
        ai.GetComponent<Creature>().lvl += (int)(PlayerPrefs.GetInt("realDeep") * Random.Range(0.8f, 1.2f));
        ai._target = FindObjectOfType<PlayerController>().transform;
        ai.Staing(0);
        // Faces the player using this placeholder's forward as the up vector.
        ai.transform.LookAt(ai._target, transform.forward);
        // Registers the mob in both the GameManager count and its mobsGo list.
        FindObjectOfType<GameManager>().mobsCount++;
        FindObjectOfType<GameManager>().mobsGo.Add(ai.gameObject);

        Destroy(gameObject);
    }
}
