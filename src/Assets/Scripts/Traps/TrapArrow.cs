/*
 * Fires a volley of arrows from every spawn point at a fixed interval. It reuses a pool of arrow
 * objects created inactive, which are reactivated and moved in round-robin order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TrapArrow : MonoBehaviour
{
    public GameObject Arrow;
    public float timeOffset;
    public Transform[] arrowPositions;
    public float timeNext;
    List<GameObject> arrowsPool = new List<GameObject>();
    int poolIndex;
    void Awake()
    {
        // The inspector value of timeNext is an initial delay, and here it becomes an absolute
        // time.
        timeNext = Time.time + timeNext;
        // The pool holds six arrows per spawn point, so each arrow is reused after six volleys;
        // for example, 2 points make 12 arrows.
        for (int i = 0; i < (6 * arrowPositions.Length); i++)
        {
            arrowsPool.Add(Instantiate(Arrow));
            arrowsPool[i].SetActive(false);
        }
    }
    void FixedUpdate()
    {
        // If timeOffset is zero or less, automatic firing is off, but Arch can still be called
        // directly.
        if (timeOffset > 0 && Time.time > timeNext)
        {
            Arch();
            timeNext = Time.time + timeOffset;
        }

    }

    public void Arch()
    {
        foreach (var pos in arrowPositions)
        {
            arrowsPool[poolIndex].SetActive(true);
            arrowsPool[poolIndex].transform.position = pos.position;
            arrowsPool[poolIndex].transform.rotation = pos.rotation;
            if (poolIndex < ((6 * arrowPositions.Length) - 1))
                poolIndex++;
            else
                poolIndex = 0;
        }
    }
}
