/*
 * Picks a random sprite from spriteList for the first SpriteRenderer on this object or its
 * children.
 */
using UnityEngine;

public class RandomSprite : MonoBehaviour
{
    public Sprite[] spriteList;
    public bool randomOnEnable;

    SpriteRenderer SR;

    private void OnEnable()
    {
        if (randomOnEnable)
        {
            // Awake runs before the first OnEnable, so SR is already set here; on first activation
            // the sprite may be picked twice.
            SR.sprite = spriteList[Random.Range(0, spriteList.Length)];
        }
    }

    private void Awake()
    {
        SR = GetComponentInChildren<SpriteRenderer>();
        SR.sprite = spriteList[Random.Range(0, spriteList.Length)];
    }
}
