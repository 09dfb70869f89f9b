/*
 * Trigger and sound front end for a single interactable. It finds the IUO among its children,
 * initializes it in Start and links the IUO back to itself. When a Player collider enters and
 * Condition accepts it, this plays the enter sound, registers with GameManager and stores the
 * creature as target. Leaving the trigger or destroying the object reports back through CheckIUO.
 * OnUse ignores a dead target, plays the use sound and forwards the call to the IUO.
 */
using UnityEngine;

public class UsableObject : MonoBehaviour
{
    private GameManager GM;
    private SFXController SFX;

    [HideInInspector] public IUO _IUO;
    
    public Sprite Icon;

    public AudioClip SFX_OnUse;
    public AudioClip SFX_OnTriggerEnter;
    
    public bool disableButtonOnUse = true;

    private void Awake()
    {
        GM = FindObjectOfType<GameManager>();
        _IUO = GetComponentInChildren<IUO>();
        SFX = FindObjectOfType<SFXController>();
    }

    private void Start()
    {
        _IUO.Initialize();
        // UO is assigned after Initialize, so code in a subclass's Initialize cannot use it yet.
        _IUO.UO = this;
    }

    public void OnUse()
    {
        if (_IUO.target.HP_cur <= 0)
            return;

        // Unity's bool conversion treats a missing or destroyed SFXController as false, so
        // GameManager's one is used instead.
        if (SFX == false && GM.SFX != null)
            SFX = GM.SFX;


        if (SFX != null && SFX_OnUse != null)
        {
            SFX.PlaySFX(SFX_OnUse, transform.position);
        }

        _IUO.OnUse();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if (_IUO.Condition(collision.GetComponent<Creature>()))
            {
                if (SFX != null && SFX_OnTriggerEnter != null)
                {
                    SFX.PlaySFX(SFX_OnTriggerEnter, SFX.transform.position);
                }

                //We tell the player he is near a IUO of Type
                GM.SetIUO(this);
                //And store the Creature in the object's "target" property
                _IUO.target = collision.GetComponent<Creature>();
            }
        }
    }

    //When the player has left the range, clear the object's "target" property
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // Only the creature stored as target clears it, so another Player collider leaving
            // changes nothing.
            if (collision.GetComponent<Creature>() == _IUO.target)
            {
                _IUO.target = null;
                GM.CheckIUO(this);
                _IUO.OnExit();
            }
        }
    }

    private void OnDestroy()
    {
        GM.CheckIUO(this);
    }
}
