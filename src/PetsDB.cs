/*
 * Holds the pet prefabs and builds pet instances whose stats scale with points stored in
 * PlayerPrefs. Awake publishes the singleton and sizes a cache of instances, with one row per
 * curChar value 0–5 and one slot per pet, plus per-pet base stats. InstantiatePet creates and
 * caches an instance on first use and records its unscaled stats. LoadPet then caps the pet's
 * level at 50 by trimming its largest stat, and rescales health, damage and animation speed from
 * the base stats.
 */
using UnityEngine;
public class PetsDB : MonoBehaviour {

    /// <summary>
    /// The order must match AllPets, since each value's integer is used as the prefab index.
    /// </summary>
    public enum Pets
    {
        dog, lynx, golem, _MAX
    }
    public GameObject[] AllPets;
    public PetSkills AllSkills;

    private static PetsDB _instance;

    public static PetsDB Instance { get { return _instance; } }

    /// <summary>
    /// Indexed [curChar][pet]; Awake creates six rows, so a curChar outside 0–5 throws.
    /// </summary>
    private GameObject[][] pets;
    /// <summary>
    /// Per pet: [0] max HP, [1] attack damage, [2] anim speed, all read before any scaling.
    /// </summary>
    private float[][] baseStats;

    void Awake()
    {
        _instance = this;
        baseStats = new float[AllPets.Length][];
        for (int i = 0; i < AllPets.Length; i++)
        {
            baseStats[i] = new float[3];
        }
        pets = new GameObject[6][];
        for (int i = 0; i < pets.Length; i++)
        {
            pets[i] = new GameObject[AllPets.Length];
        }

    }


   
    public GameObject GetPet(Pets pet)
    {
        return AllPets[(int)pet];
    }



    public GameObject InstantiatePet(Pets pet, bool instantiate)
    {
        if (pets[PlayerPrefs.GetInt("curChar")][(int)pet] == null)
        {
            pets[PlayerPrefs.GetInt("curChar")][(int)pet] = Instantiate<GameObject>(GetPet(pet));
            // Base stats come from a fresh instance, so they never include LoadPet's scaling,
            // which is applied to the cached object.
            baseStats[(int)pet][0] = pets[PlayerPrefs.GetInt("curChar")][(int)pet].GetComponent<Mob>().HP_max;
            baseStats[(int)pet][1] = pets[PlayerPrefs.GetInt("curChar")][(int)pet].GetComponent<Mob>().attackDamage;
            baseStats[(int)pet][2] = pets[PlayerPrefs.GetInt("curChar")][(int)pet].GetComponent<AIController>().animSpeed;
        }
        return pets[PlayerPrefs.GetInt("curChar")][(int)pet];
    }

    public GameObject LoadPet(Pets pet, bool instance)
    {
        GameObject go = InstantiatePet(pet, instance);

        Mob mob = go.GetComponent<Mob>();

        // Keys join the enum name, curChar and a suffix; for example, dog with curChar 0 gives
        // dog0_hp.
        mob.lvl = 1 +
            PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_hp") +
            PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_dmg") +
            PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_spd");

        // Above 50, the largest of the three stats (hp wins ties, then dmg) is lowered by lvl − 50
        // ranks, and each step adds that stat's current value to curPoints before decrementing it.
        // For example, hp 30, dmg 15, spd 10 gives lvl 56; six steps refund 30+29+28+27+26+25 =
        // 165 points and leave hp at 24, so lvl becomes 50.
        if (mob.lvl > 50)
        {
            if (PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_hp") >=
                PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_dmg") &&
                PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_hp") >=
                PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_spd"))
            {
                for (int i = mob.lvl; i > 50; i--)
                {
                    PlayerPrefs.SetInt("curPoints" + PlayerPrefs.GetInt("curChar"), PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) + PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_hp"));
                    PlayerPrefs.SetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_hp", PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_hp") - 1);
                }
            }
            else
            if (PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_dmg") >=
                PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_hp") &&
                PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_dmg") >=
                PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_spd"))
            {
                for (int i = mob.lvl; i > 50; i--)
                {
                    PlayerPrefs.SetInt("curPoints" + PlayerPrefs.GetInt("curChar"), PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) + PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_dmg"));
                    PlayerPrefs.SetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_dmg", PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_dmg") - 1);
                }
            }
            else
            {
                for (int i = mob.lvl; i > 50; i--)
                {
                    PlayerPrefs.SetInt("curPoints" + PlayerPrefs.GetInt("curChar"), PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) + PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_spd"));
                    PlayerPrefs.SetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_spd", PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_spd") - 1);
                }
            }
            mob.lvl = 1 +
            PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_hp") +
            PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_dmg") +
            PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_spd");
        }

        // Each point adds 7% of base HP, 12% of base damage or 1% of base anim speed; for example,
        // base HP 100 with hp 10 gives 170.
        mob.HP_max = baseStats[(int)pet][0] + baseStats[(int)pet][0] * 0.07f * PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_hp");
        mob.attackDamage = baseStats[(int)pet][1] + baseStats[(int)pet][1] * 0.12f * PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_dmg");
        mob.GetComponent<AIController>().animSpeed = baseStats[(int)pet][2] + baseStats[(int)pet][2] * 0.01f * PlayerPrefs.GetInt(pet + "" + (PlayerPrefs.GetInt("curChar")) + "_spd");

        return go;
    }

}
public class PetSkills
{
    public AIController.BEHAVIORS skill;
    public int price;
}
