/*
 * Moves the target to a randomly chosen other teleport in the scene. It then puts both the source
 * and the destination on a cooldown, during which their sprite fades from dim grey toward white.
 * Condition blocks use during the cooldown or when no other teleport exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UO_RandomTeleport : IUO
{
    public GameObject particles;
    private List<UO_RandomTeleport> teleports;
    private SpriteRenderer SR;
    private bool canUse;
    
    public override void Initialize()
    {
        SR = GetComponentInChildren<SpriteRenderer>();
        canUse = true;

        // The list is taken once here, so teleports created later are never destinations.
        teleports = new List<UO_RandomTeleport>(FindObjectsOfType<UO_RandomTeleport>());
        teleports.Remove(this);

        SR.color = (Condition(null)) ? Color.white : new Color(.5f, .5f, .5f, .2f);
    }

    public override bool Condition(Creature t)
    {
        return (canUse && teleports != null && teleports.Count > 0);
    }

    public override void OnUse() {
        // Integer Random.Range excludes its upper bound, so r always falls between 0 and Count-1.
        int r = ((teleports.Count == 1) ? 0 : Random.Range(0, teleports.Count));
        target.transform.position = teleports[r].transform.position;
        teleports[r].ResetTeleport();

        Destroy(Instantiate(particles, target.transform.position, Quaternion.identity), 3f);
        
        ResetTeleport();
    }

    /// <summary>
    /// Stopping coroutines first restarts a cooldown that is already running instead of stacking a
    /// second one.
    /// </summary>
    public void ResetTeleport() { StopAllCoroutines(); StartCoroutine(Activation()); }
    private IEnumerator Activation()
    {
        canUse = false;
        SR.color = new Color(.5f, .5f, .5f, .2f);

        // Alpha starts at 0.2 and closes 0.15% of its gap to 1 each frame. Reaching 0.7 means
        // shrinking the gap from 0.8 to 0.3, which takes about 650 frames.
        while (SR.color.a < 0.7f)
        {
            SR.color = Color.Lerp(SR.color, Color.white, 0.0015f);
            yield return null;
        }

        canUse = true;
    }
}
