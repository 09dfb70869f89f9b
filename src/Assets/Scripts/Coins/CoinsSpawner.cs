/*
 * Receives pointer clicks as an IPointerClickHandler; Awake, OnPointerClick and OnDestroy have
 * empty bodies and take no action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CoinsSpawner : MonoBehaviour, IPointerClickHandler
{
    public GameObject coin;
    RectTransform canvas;
    int coinsCounter = 0;
    float next = 0;
    private void Awake()
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {

    }
    private void OnDestroy()
    {

    }
}
