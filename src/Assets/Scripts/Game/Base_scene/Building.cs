/*
 * A Building component shows one building on the base screen and keeps its level in PlayerPrefs
 * under "bld_" plus nameID. Awake caches the BaseManager and the child Text, then reads the saved
 * level. LoadBuilding turns that level into one of three looks: open, closed but clickable when
 * Parent is open, or hidden. The BaseManager supplies the opened and closed button sprites.
 * UpBuilding raises the level, redraws the building and saves it, and SizeOfIcon pulses the icon
 * and label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class Building : MonoBehaviour
{

	//Использовать условное наименование, согласно названиям префабов. [boat],[mill],[...]
	public string nameID;
	public int lvl;									//Текущий уровень постройки
	public Sprite icon;                             //Иконка постройки
	public GameObject[] corridor;                   //проходы к зданию, в зависимости от флага собранности - open|closed
	public Transform iconsContainer;				//Father|Container  для всех доп.иконок
	//Если строение продается в бонус:
	public bool FirstByGems;

	private BaseManager BM;
	
	/// <summary>
	/// For the auto update type, Awake overwrites the price of each entry at indices 0 to 99.
	/// </summary>
	public BuildingLvl[] levels = new BuildingLvl[1];
	public UpdTypes updType;
	public Building Parent;

	public UnityEngine.UI.Image iconImage;
	public Text txt;
	void Awake()
	{
		if(updType == Building.UpdTypes.auto)//по истечении времени
		{
			//Computes up|lev
			for(int i=0;i<100;i++)
			{
				// Each level costs 300 more than the one before, so index 2 costs 500 + 600 =
				// 1100.
				levels[i].price = 500 + 300*i;//Strengthens
			}
		}

		// LoadBuilding reads the opened and closed button sprites from this manager.
		BM = FindObjectOfType<BaseManager>();
		txt = GetComponentInChildren<Text>();
		
		LoadBuildingPrefs();
	}
	/// <summary>
	/// The level is saved after the redraw, so the stored value is always the one now shown.
	/// </summary>
	public void UpBuilding ()
	{
		lvl++;
		LoadBuilding();

		SaveBuildingPrefs(); 
	} 
	/// <summary>
	/// Any lvl above 0 counts as open, whatever Parent's level is; the Parent branches only apply
	/// while lvl is 0 or below.
	/// </summary>
	public void LoadBuilding()
	{
		//Child
		CreateChildImage(transform,icon);
		
		//основное изображение - постройка (или его уровень/Надпись)
		txt.text = string.Empty;
		// LoadBuilding can run while BM is still unset, so the manager is looked up here again.
		if(!BM)
		{
			BM = FindObjectOfType<BaseManager>();
		}
		//Open
		if(lvl>0)//Show Object
		{
			for(int i=0;i<corridor.Length;i++)
			{
				corridor[i].SetActive(true);
			}
			this.GetComponent<Image>().enabled = true;
			this.GetComponent<Button>().interactable = true;
			
			txt.text = lvl.ToString();
			this.GetComponent<Image>().sprite = BM.butImageOpened;

			//achievements block
			try {
				if (Social.localUser.authenticated) {

					// An achievement is reported only at the exact level. Its PlayerPrefs flag is
					// set only when the report succeeds, so a failed report is tried again the
					// next time LoadBuilding runs at that level.
					if(nameID=="war" && lvl==25 && !PlayerPrefs.HasKey ("achievement_legendary_warrior"))//legendary_warrior
				    {
                        Social.ReportProgress("ACHIEVEMENT_ID_LEGENDARY_WARRIOR", 100.0, delegate (bool success)
                        {
                            if (success)
                            {
                                PlayerPrefs.SetInt("achievement_legendary_warrior", 1);
                            }
                            return;
                        });
                    }
					if(nameID=="arch" && lvl==25 && !PlayerPrefs.HasKey ("achievement_elite_archer"))//elite_archer
				    {
                        Social.ReportProgress("ACHIEVEMENT_ID_ELITE_ARCHER", 100.0, delegate (bool success)
                        {
                            if (success)
                            {
                                PlayerPrefs.SetInt("achievement_elite_archer", 1);
                            }
                            return;
                        });
                    }
					if(nameID=="wzrd" && lvl==25 && !PlayerPrefs.HasKey ("achievement_archmage"))//achievement_archmage
				    {
                        Social.ReportProgress("ACHIEVEMENT_ID_ARCHMAGE", 100.0, delegate (bool success)
                        {
                            if (success)
                            {
                                PlayerPrefs.SetInt("achievement_archmage", 1);
                            }
                            return;
                        });
                    }
					if(nameID=="boat" && lvl==4 && !PlayerPrefs.HasKey ("achievement_big_pockets"))//achievement_big_pockets
				    {
                        Social.ReportProgress("ACHIEVEMENT_ID_BIG_POCKETS", 100.0, delegate (bool success)
                        {
                            if (success)
                            {
                                PlayerPrefs.SetInt("achievement_big_pockets", 1);
                            }
                            return;
                        });
                    }

				}
			} catch{}
		}
		//Deffered. Closed
		else if (Parent != null && Parent.lvl > 0) 
		{
			// This state leaves the corridors, the Image colour and the child icon as they were
			// and only swaps the sprite.
			this.GetComponent<Image>().enabled = true;
			this.GetComponent<Button>().interactable = true;
			this.GetComponent<Image>().sprite = BM.butImageClosed;
		}
		//Closed
		else if(lvl<=0 ||(Parent != null && Parent.lvl == 0))//Hide Object
		{
			// This state hides every corridor, dims the button, blocks clicks and makes the icon
			// invisible.
			for(int i=0;i<corridor.Length;i++)
			{
				corridor[i].SetActive(false);
			}

			this.GetComponent<Image>().sprite = BM.butImageClosed;
			this.GetComponent<Image>().color = new Color (0.25f,0.25f,0.25f,0.5f);
			this.GetComponent<Button>().interactable = false;

			CreateChildImage(transform,null);
		}
		
		// When the "Ultimate" pref is 1, FirstByGems is cleared on every load.
		if(PlayerPrefs.GetInt("Ultimate")==1)
		{
			FirstByGems = false;
		}
	}
	/// <summary>
	/// The icon's tint comes from its inputs: a null sprite makes it fully transparent, lvl 0 gives
	/// a darker grey and any other level a lighter grey. The icon and the label are then moved
	/// under iconsContainer.
	/// </summary>
	void CreateChildImage(Transform parent, Sprite icon)
	{
		//Иконка
		if(icon == null)
		{
			iconImage.color = new Color(0,0,0,0);
		}
		else if(lvl==0)
		{
			iconImage.sprite = icon;
			iconImage.color = new Color(0.45f, 0.45f, 0.45f, 0.8f);
		}
		else
		{
			iconImage.sprite = icon;
			iconImage.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
		}
		iconImage.transform.SetParent(iconsContainer);
		if (!txt)
		{
			txt = GetComponentInChildren<Text>();
		}
		txt.transform.SetParent(iconsContainer);
	}
	public enum UpdTypes{auto, manual, character, gain };
	
	//Бонусы к постройке
	[System.Serializable]
	public class BuildingLvl
	{
		public int price;										//Стоимость следующего улучшения
		public int gems;										//цена в камушках
	}

	//Работа с сохранениями //	//	//	//	//	//
	public void LoadBuildingPrefs ()
	{
		// The default is 0, so a building that was never saved loads as closed.
		lvl = PlayerPrefs.GetInt("bld_"+nameID, 0);
	}
	
	public void SaveBuildingPrefs ()
	{
		PlayerPrefs.SetInt("bld_"+nameID, lvl);
	}

	#region SizeOfIcon

	float defScale = 1f;
	public void SizeOfIcon()
	{
		// Pulses that are still running are stopped first, so two coroutines never set the same
		// scale at once.
		StopAllCoroutines();
		StartCoroutine(SizeOfIconCoroutine(iconImage.transform, 7.5f));
		StartCoroutine(SizeOfIconCoroutine(txt.transform, 6.3f));
	}

	IEnumerator SizeOfIconCoroutine (Transform t, float time)
	{
		float scale = defScale;
		float targetScale = scale * 1.3f;

		while (Mathf.Abs(scale - targetScale)>0.1f)
		{
			t.transform.localScale = new Vector2(scale,scale);
			// The growth step uses time+2, so the pulse grows faster than it shrinks. Lerp only
			// moves closer to the target, so the loop ends once scale is within 0.1 of 1.3.
			scale = Mathf.Lerp(scale,targetScale, Time.deltaTime*(time+2));
			yield return new WaitForEndOfFrame ();
		}

		while (Mathf.Abs(scale - defScale)>0.1f)
		{
			t.transform.localScale = new Vector2(scale,scale);
			scale = Mathf.Lerp(scale,defScale, Time.deltaTime*time);
			yield return new WaitForEndOfFrame ();
		}
		// Both loops stop up to 0.1 away from their target, so the scale is set exactly back to
		// the default here.
		t.localScale = new Vector2(defScale, defScale);
	}
	#endregion
}
