/*
 * Shows a help box with text looked up by key through LanguageManager. Awake stores the instance
 * in Instance.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

// Help box of the menu scenes (the dungeon has GameManager.HelpShow/HelpClose).
public class Help : MonoBehaviour
{
    public static Help Instance;
    public GameObject TextBox;

    void Awake()
    {
        Instance = this;
    }

    public void HelpShow(string s)
    {
        // The box is activated first because GetComponentInChildren skips inactive objects by
        // default.
        TextBox.SetActive(true);
        TextBox.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue(s);
    }

    public void HelpClose()
    {
        TextBox.SetActive(false);
    }
}
