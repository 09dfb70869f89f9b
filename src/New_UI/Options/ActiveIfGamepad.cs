using UnityEngine;

// Shows its children only for the gamepad input type (PlayerPrefs "input").
public class ActiveIfGamepad : MonoBehaviour
{
    public void OnEnable()
    {
        bool gamepad = PlayerPrefs.GetInt("input") == (int)GameManager.InputTypes.GAMEPAD;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(gamepad);
        }
    }
}
