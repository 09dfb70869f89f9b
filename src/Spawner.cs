/*
 * Each enable restarts the timer, so the first mob appears spawnTime seconds later; then a random
 * mobs prefab appears here every spawnTime seconds until maxSpawned is reached, a count that is
 * never reset, and each is added to GameManager's mobsGo and mobsCount.
 */
using UnityEngine;

// Spawns mobs on the floor while enabled (GameManager and the bosses switch it).
public class Spawner : MonoBehaviour
{
    public GameObject[] mobs;
    public float spawnTime = 10f;
    public int maxSpawned = 5;
    int spawned;
    float nextSpawn;

    void OnEnable()
    {
        nextSpawn = Time.time + spawnTime;
    }

    void Update()
    {
        if (Time.time < nextSpawn || spawned >= maxSpawned)
            return;
        nextSpawn = Time.time + spawnTime;
        spawned++;
        GameObject mob = Instantiate(mobs[Random.Range(0, mobs.Length)], transform.position, Quaternion.identity);
        GameManager.Instance.mobsGo.Add(mob);
        GameManager.Instance.mobsCount++;
    }
}
