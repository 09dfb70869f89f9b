/*
 * Shop trigger. While the player stays inside, it shows ShopButton and turns the parent Controller
 * toward the player. Joystick button 3 opens the sell screen, and leaving hides the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTrigger : MonoBehaviour
{
    public GameObject ShopButton;
    bool playerInside;

    void FixedUpdate()
    {
        
    }

    void Update()
    {
        // Time.timeScale above zero blocks opening the shop while the game is paused.
        if (playerInside && Time.timeScale > 0 && Input.GetKeyDown(KeyCode.JoystickButton3))
        {
            FindObjectOfType<GameManager>().DisplaySell();
        }
    }

    public void OnTriggerStay2D(Collider2D coll)
    {
        if(coll.tag == "Player")
        {
            ShopButton.SetActive(true);
            // Runs on every physics step the player stays inside, so the parent keeps facing the
            // player as they move.
            GetComponentInParent<Controller>().Rotate(coll.transform.position - transform.parent.position, false);
            playerInside = true;
        }
    }

    public void OnTriggerExit2D(Collider2D coll)
    {
        if(coll.tag == "Player")
        {
            ShopButton.SetActive(false);
            // Clearing this flag stops Update from opening the shop after the player leaves.
            playerInside = false;
        }
    }
}
