/*
 * Toggles an object on and off in a loop. It stays active for timeEnabled seconds and inactive for
 * timeDisabled, and the first toggle happens right after Start.
 */
using UnityEngine;

public class TrapEnableDisable : MonoBehaviour
{
    public float timeEnabled;
    public float timeDisabled;
    float time;
    public GameObject ActivatedGo;
    void Start()
    {
        time = Time.time;
    }
    void FixedUpdate()
    {
        if (Time.time > time)
        {
            ActivatedGo.SetActive(!ActivatedGo.activeInHierarchy);
            // Adding to the previous deadline instead of Time.time keeps the cycle from drifting.
            time += ActivatedGo.activeInHierarchy ? timeEnabled : timeDisabled;
        }
    }
}
