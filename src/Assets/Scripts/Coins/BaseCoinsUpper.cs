/*
 * A UI coin or gem that flies to targetPosition and banks its value when destroyed. Initialize
 * must run after targetPosition is set: it sets the direction that Update uses as its moving flag,
 * shows a +value popup and plays a random spawn sound. When active is set, OnDestroy adds value to
 * the PlayerPrefs "money" or "gems" key, reports it through AdManager, refreshes the shop text and
 * triggers the counter animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseCoinsUpper : MonoBehaviour
{
    public AudioClip goldSFX;
    public AudioClip[] goldSpawn;

    private ShopManager SM;
    private SFXController SFX;
    public int value = 1;
    private Animator anim;
    public Vector2 targetPosition;
    private PopupTextManager Popup;
    private RectTransform rect;
    private Vector2 direction;
    public MoneyType type;
    public bool active;
    private void Awake()
    {
        SM = FindObjectOfType<ShopManager>();
        // The counter animator is chosen by tag from type, so type must already be set when Awake
        // runs.
        if (type == MoneyType.Gold)
            anim = GameObject.FindGameObjectWithTag("coins").GetComponent<Animator>();
        else
            anim = GameObject.FindGameObjectWithTag("gems").GetComponent<Animator>();
        SFX = FindObjectOfType<SFXController>();
        Popup = FindObjectOfType<PopupTextManager>();
        rect = GetComponent<RectTransform>();
    }

    public void Initialize()
    {
        direction = (targetPosition - (Vector2)rect.localPosition).normalized;
        if (type == MoneyType.Gold)
        {
            Popup.CreatePopupText(rect.position, "+" + value, Color.yellow, UnityEngine.Random.Range(0.8f, 1.2f));
        }
        else
        {
            Popup.CreatePopupText(rect.position, "+" + value, Color.green, UnityEngine.Random.Range(0.8f, 1.2f));
        }
        if (SFX && goldSpawn.Length>0)
            SFX.PlaySFX(goldSpawn[UnityEngine.Random.Range(0,goldSpawn.Length)], SFX.transform.position);
    }
    void Update()
    {
        // A zero direction means Initialize has not run, so the coin stays still.
        if (direction != Vector2.zero)
        {
            direction = (targetPosition - (Vector2)rect.localPosition).normalized;
            // Moves 25 units every frame, so the speed depends on frame rate.
            rect.Translate(direction * 25);
            // Squared distance 200 means the coin is removed within about 14.1 units of the
            // target.
            if ((targetPosition - (Vector2)rect.localPosition).sqrMagnitude < 200)
            {
                Destr();
            }
        }
    }
    public void Destr()
    {
        Destroy(gameObject);   
    }

    private void OnDestroy()
    {
        // An inactive coin is destroyed without paying anything.
        if (active)
        {
            if (type == MoneyType.Gold)
            {
                PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + value);
                AdManager.PlayGamesSendEvent("YOUR_PLAY_GAMES_GOLD_EVENT_ID", (uint)value);
            }
            else
            {
                PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + value);
                AdManager.PlayGamesSendEvent("YOUR_PLAY_GAMES_GEMS_EVENT_ID", (uint)value);
            }
            if (SM) SM.UpdateMoneyText();
            if (anim) anim.SetTrigger("Up");
            if (SFX)
            {                
                SFX.PlaySFX(goldSFX, SFX.transform.position);
            }
        }
    }
}
