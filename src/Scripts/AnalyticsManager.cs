/*
 * StartTimer records the dungeon start and logs the current character. OnKillingMob logs each kill
 * with the seconds since that start.
 */
using UnityEngine;

// No analytics service here: the events are logged locally.
public class AnalyticsManager : MonoBehaviour
{
    float startTime;

    public void StartTimer()
    {
        startTime = Time.time;
        LogEvent("dungeon_start " + PlayerPrefs.GetInt("curChar"));
    }

    public void OnKillingMob(Mob mob)
    {
        // Before any StartTimer call, startTime is 0, so times count from game start.
        LogEvent("mob_killed " + mob.creatureID + " lvl " + mob.lvl + " at " + (Time.time - startTime).ToString("0.0") + "s");
    }

    void LogEvent(string e)
    {
        Debug.Log("Analytics: " + e);
    }
}
