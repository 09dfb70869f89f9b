/*
 * Keeps one UI panel per companion creature under container: AddCompanion creates it from
 * PetUI_prefab, and OnDie or CheckComp removes it. pets holds the panels, and pets_go holds the
 * creature objects already added, so a creature added twice gets only one panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetUI_container : MonoBehaviour
{
	public GameObject PetUI_prefab;
	public Transform container;
	List<PetUI_stats> pets;
	List<GameObject> pets_go;

	/// <summary>
	/// AddCompanion may run first and set up the lists itself, so Init runs here only if that has
	/// not happened.
	/// </summary>
	void Awake()
	{
		if (pets == null)
			Init();
	}

	private void Init()
	{
		// Removes any children already under the container, so only panels this component creates
		// are shown.
		ClearChilds();
		pets = new List<PetUI_stats>();
		pets_go = new List<GameObject>();

	}

	private void ClearChilds ()
	{
		if (container.childCount > 0)
		{
			for (int i = container.childCount - 1; i >= 0; i--)
			{
				Destroy(container.GetChild(i).gameObject);
			}
		}
	}

	public void OnDie (Creature c)
	{
		if (pets != null)
		{
			if (pets.Count > 0)
			{
				// Iterates backwards so that RemoveAt does not skip the next entry.
				for (int i = pets.Count - 1; i >= 0; i--)
				{
					if(pets[i].creature == c)
					{
						if (pets[i] != null)
							if (pets[i].gameObject)
								Destroy(pets[i].gameObject);

						pets.RemoveAt(i);
					}

				}
			}
		}
	}

	public void CheckComp()
    {
		if (pets != null)
		{
			if (pets.Count > 0)
			{
				for (int i = pets.Count - 1; i >= 0; i--)
				{
					// Unity's == treats destroyed objects as null, so panels whose component or
					// creature was destroyed are removed here.
					if (pets[i] == null || pets[i].creature == null)
					{
						if (pets[i] != null)
							if (pets[i].gameObject)
								Destroy(pets[i].gameObject);

						pets.RemoveAt(i);
					}

				}
			}
		}
	}

	public void AddCompanion (Creature c, Sprite icon)
	{
		Debug.Log("Добавляем UI для " + c.creatureID);
		if (pets == null)
		{
			Debug.Log("Список не был инициализирован, го");
			Init();
		}

		if (c != null)
		{
			if (pets_go.Contains(c.gameObject))
				return;
			pets.Add(Instantiate(PetUI_prefab, container).GetComponent<PetUI_stats>());
			pets[pets.Count - 1].SetCreature(c, icon);


			pets_go.Add(c.gameObject);
		}

	}
}
