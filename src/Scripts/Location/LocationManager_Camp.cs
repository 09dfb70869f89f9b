/*
 * Shows the trader object only when the "bld_trader" preference is non-zero.
 */
using UnityEngine;

public class LocationManager_Camp : MonoBehaviour
{
	public GameObject TraderObj;

	public void Start ()
	{
		TraderObj.SetActive(PlayerPrefs.GetInt("bld_trader") != 0);
	}
}
