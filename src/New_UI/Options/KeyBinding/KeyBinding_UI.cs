/*
 * Builds the key-binding menu with one KeyContainer row per AllButtons value, reusing rows already
 * under ContainerTransform and instantiating the rest. Each row is named by its index, and its
 * three buttons are linked up and down to the row above. When a row is selected it calls
 * SelectVertical, which parses that name to scroll the list smoothly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KeyBinding_UI : MonoBehaviour
{
	public GameObject KeyContainer_Prefab;
	public Transform ContainerTransform;
	public Scrollbar VerticalScroll;
	private int containerSize;
	private Navigation nav;
	private IEnumerator scrollCoroutine;

	public void Awake ()
	{
		Initialize();
	}

	public void Initialize ()
    {
		var allButtons = Enum.GetValues(typeof(AllButtons)) as AllButtons[];

		for (int i = 0; i < allButtons.Length; i++)
		{
			if (i < ContainerTransform.childCount)
            {
				ContainerTransform.GetChild(i).GetComponent<KeyContainer>().SetKey(allButtons[i]);
			}
            else
            {
				var kc = Instantiate(KeyContainer_Prefab, ContainerTransform).GetComponent<KeyContainer>();
				kc.SetKey(allButtons[i]);
			}

			// SelectVertical reads the row number back from this name.
			ContainerTransform.GetChild(i).name = i.ToString();

			// Children 1 to 3 of each row are its three binding buttons; the first row has no row
			// above to link to.
			for (int j = 1; j <= 3; j++)
			{
				if (i > 0)
					Nav(i, j);
			}
		}

		containerSize = ContainerTransform.childCount;
	}

	private void Nav (int i, int index)
	{
		// Navigation is a struct, so it is copied, edited and assigned back; the link is set both
		// ways, up from row i and down from row i - 1.
		nav = ContainerTransform.GetChild(i).GetChild(index).GetComponent<Button>().navigation;
		nav.selectOnUp = ContainerTransform.GetChild(i - 1).GetChild(index).GetComponent<Button>();
		ContainerTransform.GetChild(i).GetChild(index).GetComponent<Button>().navigation = nav;

		nav = ContainerTransform.GetChild(i - 1).GetChild(index).GetComponent<Button>().navigation;
		nav.selectOnDown = ContainerTransform.GetChild(i).GetChild(index).GetComponent<Button>();
		ContainerTransform.GetChild(i - 1).GetChild(index).GetComponent<Button>().navigation = nav;
	}

	public void SelectVertical (GameObject go)
	{

		if (float.TryParse(go.name, out float row))
		{
			if (scrollCoroutine != null) StopCoroutine(scrollCoroutine);

			// Rows from 5 on aim one row further: with 13 rows, row 2 gives 11/13 ≈ 0.85 and row 8
			// gives 4/13 ≈ 0.31.
			if (row < 5f)
				scrollCoroutine = VerticalLerp((containerSize - row) / containerSize);
			else
				scrollCoroutine = VerticalLerp((containerSize - row - 1f) / containerSize);

			StartCoroutine(scrollCoroutine);

		}
	}

	IEnumerator VerticalLerp (float yPos)
	{
		Debug.Log("Vertical: " + yPos);
		while (VerticalScroll.value != yPos)
        {
			// Unscaled time keeps the scroll moving when Time.timeScale is 0.
			VerticalScroll.value = Mathf.Lerp(VerticalScroll.value, yPos, 6.5f * Time.unscaledDeltaTime);
			yield return new WaitForEndOfFrame();
		}
	}
}
