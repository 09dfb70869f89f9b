/*
 * Builds a localized location title on scene start and shows it through the GameManager after one
 * second; OpenDoorLeft and OpenDoorRight clear each door's key requirement.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using System.Collections.Generic;

public class LM_TreasuryManager : MonoBehaviour
{
	public UO_Door doorLeft;
	public UO_Door doorRight;

	IEnumerator Start()
	{
		string location = string.Empty;

		print(PlayerPrefs.GetString("loc"));
		List<char> locationCharList = new List<char>(PlayerPrefs.GetString("loc"));
		if(!string.IsNullOrEmpty(PlayerPrefs.GetString("loc")) && locationCharList.Count > 6)
		{
			// Drops the first six characters of the stored "loc" value, and the rest forms the
			// "locations_" lookup key, so only values longer than six characters get a prefix
			// line.
			for(int i = 0; i < 6; i++)
			{
				locationCharList.RemoveAt(0);
			}
			location = new string(locationCharList.ToArray());
			location = LanguageManager.Instance.GetTextValue("locations_" + location);
			if(!string.IsNullOrEmpty(location))
			{
				location += ": \n";
			}
		}
		location += LanguageManager.Instance.GetTextValue("locations__treasury");

		yield return new WaitForSeconds(1.0f);
		print(location);
		GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().ShowMessage(location, null);
	}

	public void OpenDoorLeft()
	{
		doorLeft.needKey = false;
	}

	public void OpenDoorRight()
	{
		doorRight.needKey = false;
	}
}
