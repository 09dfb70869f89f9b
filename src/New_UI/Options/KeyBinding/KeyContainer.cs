/*
 * One row of the key-binding menu for a single AllButtons action, showing a localised title and
 * three buttons with the primary, alt and alt2 keys saved in PlayerPrefs. SetNewKey puts one
 * button into a waiting state and starts a coroutine that waits for the next key press. That key
 * is saved to the matching pref, the labels are refreshed, and KeyBinding.LoadKeyBinding is called
 * so gameplay input uses it at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KeyContainer : MonoBehaviour
{
	/// <summary>
	/// The action this row edits; KeyBinding_UI sets it through SetKey(AllButtons).
	/// </summary>
	public AllButtons keyCode;
	public Text title;
	public Button but1, but2, but3;
    private int index;
    private KeyBinding_UI keyBindingUI;
    private IEnumerator newKeyCoroutine;
	

	public void OnEnable ()
    {
		SetKey();
		keyBindingUI = FindObjectOfType<KeyBinding_UI>();
	}

	public void SetKey (AllButtons keyCode)
    {
		this.keyCode = keyCode;
		SetKey();
	}

	public void SetKey ()
    {
		title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("key_" + keyCode.ToString());

		but1.GetComponentInChildren<Text>().text = ((KeyCode)PlayerPrefs.GetInt("key_" + keyCode.ToString())).ToString();
		// An alpha of 0.45 is the idle look; SetNewKey darkens a button to 0.7 while it waits for
		// a key.
		but1.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);

		but2.GetComponentInChildren<Text>().text = ((KeyCode)PlayerPrefs.GetInt("key_alt_" + keyCode.ToString())).ToString();
		but2.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);
		
		but3.GetComponentInChildren<Text>().text = ((KeyCode)PlayerPrefs.GetInt("key_alt2_" + keyCode.ToString())).ToString();
		but3.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);
	}

	public void SetNewKey (int index)
    {
        if (index == 0)
        {
			but1.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
			but1.GetComponentInChildren<Text>().text = "...";
		}
		else if (index == 1)
        {
			but2.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
			but2.GetComponentInChildren<Text>().text = "...";
		}
		else if (index == 2)
        {
			but3.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
			but3.GetComponentInChildren<Text>().text = "...";
		}
		// Index 0, 1 and 2 select the "key_", "key_alt_" and "key_alt2_" prefs, matching but1,
		// but2 and but3.
		this.index = index;

		// Only one capture runs per row, so starting a new one cancels any pending one.
		if(newKeyCoroutine != null) StopCoroutine(newKeyCoroutine);
		newKeyCoroutine = SetNewKeyCoroutine();
		StartCoroutine(newKeyCoroutine);
    }

	IEnumerator SetNewKeyCoroutine ()
    {
		// A realtime wait still works when timeScale is 0, and it lets the frame of the press that
		// started the rebind pass before polling begins.
		yield return new WaitForSecondsRealtime(0.05f);

		// Every KeyCode is polled each frame, mouse buttons included, so the first key or button
		// to go down after the wait is taken.
		var keys = Enum.GetValues(typeof(KeyCode)) as KeyCode[];

		while (true)
		{
			Debug.Log("try change " + keyCode.ToString() + "...");
			foreach (KeyCode key in keys)
			{
				if (Input.GetKeyDown(key))
				{
					Debug.Log("KEY: " + key.ToString());
					if (index == 0)
                    {
						PlayerPrefs.SetInt("key_" + keyCode.ToString(), (int)key);
					}
					else if(index == 1)
                    {
						PlayerPrefs.SetInt("key_alt_" + keyCode.ToString(), (int)key);
					}
					else if(index == 2)
                    {
						PlayerPrefs.SetInt("key_alt2_" + keyCode.ToString(), (int)key);
					}

					SetKey();
					// Rebuilds KeyBinding.buttons so the new binding is live without a restart.
					KeyBinding.LoadKeyBinding();

					newKeyCoroutine = null;
					yield break;
				}
			}
			yield return null;
		}
	}

	public void SelectVertical ()
    {
		// Lets the list scroll to this row, whose name holds its index.
		keyBindingUI.SelectVertical(this.gameObject) ;
	}
}
