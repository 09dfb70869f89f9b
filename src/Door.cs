/*
 * Toggles a door between its Opened and Closed objects and plays a sound through any SFXController
 * found. Its trigger registers the door with the GameManager as the player's current door, and
 * every enter or exit asks the GameManager to re-check doors.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    bool opened;
    public bool needKey;
    public GameObject Opened, Closed;
    public AudioClip UseDoorSound;

    private void Awake()
    {
        // opened starts false, so the Closed object is shown on load.
        UpdateDoor();
    }

    public void UseDoor()
    {
        // Doors that need a key ignore UseDoor entirely.
        if (!needKey)
        {
            opened = !opened;
            UpdateDoor();

            if (UseDoorSound != null)
            {
                if(FindObjectOfType<SFXController>())
                    FindObjectOfType<SFXController>().PlaySFX(UseDoorSound, FindObjectOfType<SFXController>().transform.position);
            }
        }
    }
    public void UpdateDoor()
    {
        Opened.SetActive(opened);
        Closed.SetActive(!opened);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if (!needKey)
                FindObjectOfType<GameManager>().doorObj = this;
        }

        FindObjectOfType<GameManager>().CheckDoors();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // Clears doorObj on any player exit, even if doorObj refers to a different door.
            FindObjectOfType<GameManager>().doorObj = null;
        }

        FindObjectOfType<GameManager>().CheckDoors();
    }
}
