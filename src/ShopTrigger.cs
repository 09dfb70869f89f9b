using UnityEngine;
using UnityEngine.UI;

public class ShopTrigger : MonoBehaviour
{
    public GameObject ShopButton;

    void FixedUpdate()
    {
        
    }

    public void OnTriggerStay2D(Collider2D coll)
    {
        if(coll.tag == "Player")
        {
            ShopButton.SetActive(true);
            GetComponentInParent<Controller>().Rotate(coll.transform.position - transform.parent.position, false);
            if (Input.GetKeyDown(KeyCode.JoystickButton3))
            {
                FindObjectOfType<GameManager>().DisplaySell();
            }
        }
    }

    public void OnTriggerExit2D(Collider2D coll)
    {
        if(coll.tag == "Player")
        {
            ShopButton.SetActive(false);
        }
    }
}
