/*
 * Runs the main menu's startup and save-loading flow through PlayerPrefs. Start sets up the
 * persistent music, camera and ad objects and the language, then either offers to resume a stored
 * dungeon or calls LoadNormal, which routes to the tutorial, the base scene or the language
 * picker. For players without a save, picking a language leads to the cloud-load prompt.
 * TryLoadFromCloud checks connectivity, signs in to Play Games, polls for cloud data, compares it
 * with local data and shows its date. LoadComplete then loads the chosen copy; NewGameButton seeds
 * a fresh save instead.
 */
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MainMenuManager : MonoBehaviour {

    public bool ULTIMATE = false;
    public GameObject CAMERA;
    public Animator LangChange;
    public GameObject AD_MANAGER;
    public Text gems;
    public GameObject LoadWarning;
    public GameObject LoadAsk;
    public GameObject LoadAskFail;
    public GameObject LoadDungWarn;


    //Loading
    private int mainCloudCounter = 0;
    private bool loadFromCloud = true;
    public GameObject LoadTutorial;
    // Use this for initialization
    void Start ()
    {
        Screen.SetResolution(1280, 800, true);
        ShowLoadWarning(false);
        LoadAsk.SetActive(false);
        LoadAskFail.SetActive(false);
        LoadDungWarn.SetActive(false);
        
        Debug.Log("SystemInfo.operatingSystem: " + SystemInfo.operatingSystem);
        PlayerPrefs.SetInt("Ultimate", ULTIMATE ? 1 : 0);
        // Runs SettingsManager's full reset once, the first time this key is missing.
        if (!PlayerPrefs.HasKey("1.20reset"))
        {
            SettingsManager.StaticResetAllSettings();
            PlayerPrefs.SetInt("1.20reset", 1);
        }

        if (FindObjectOfType<PlayerController>())
        {
            Destroy(FindObjectOfType<PlayerController>().gameObject);
        }

        // With no MusicController yet, the camera and ad prefabs are created. The lookups below
        // then expect a MusicController and a CameraController to exist, so on first entry these
        // prefabs must supply them.
        if (!FindObjectOfType<MusicController>())
        {
            Instantiate(CAMERA);
            Instantiate(AD_MANAGER);

            PlayerPrefs.SetFloat("lastRecipeTime", 0);
        }
        else
        {
            FindObjectOfType<MusicController>().Init();
        }
        FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.MAIN_MENU);
        FindObjectOfType<CameraController>().enabled = false;
        if (FindObjectOfType<PlayerController>())
        {
            Destroy(FindObjectOfType<PlayerController>());
        }



        LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetInt("lang") == 0 ? "en-US" : "ru-RU");

        // The resume prompt appears only when a save (bld_war) and a stored seed exist and
        // Ultimate is 1; otherwise the normal route runs.
        if (PlayerPrefs.HasKey("bld_war") && PlayerPrefs.HasKey("SeedJSON") && PlayerPrefs.GetInt("Ultimate") == 1)
        {
            LoadDungWarn.SetActive(true);
        }
        else
        {
            LoadNormal();
        }

    }


    void LoadNormal()
    {
        // Clears per-run values before any route is taken, including when the resume prompt is
        // declined.
        PlayerPrefs.SetInt("curGems", 0);
        PlayerPrefs.SetInt("NewItem", 0);
        PlayerPrefs.SetInt("clearsList", 0);
        PlayerPrefs.SetInt("curDeep", 1);
        PlayerPrefs.SetInt("clearFloors", 0);
        PlayerPrefs.SetInt("newDungeon", 0);
        PlayerPrefs.SetInt("realDeep", 0);

        // bld_war marks an existing save and is set by NewGameStart; without it, the language
        // picker opens.
        if (PlayerPrefs.HasKey("bld_war"))
        {
            // The tutorial is offered only while both tutorial and tutorialCheck are 0. Players
            // with catacombsBoss or cryptEndless set get the LoadTutorial panel instead of being
            // sent straight into it.
            if (PlayerPrefs.GetInt("tutorial") == 0 && PlayerPrefs.GetInt("tutorialCheck") == 0)
            {
                if (PlayerPrefs.GetInt("catacombsBoss") == 1 || PlayerPrefs.GetInt("cryptEndless") == 1)
                {
                    LoadTutorial.SetActive(true);
                }

                else
                {
                    ButtonStartTutorial();
                }
            }
            else
            {
                Fading.LoadScene("base", false, true);
            }
        }
        else
        {
            LangChange.SetBool("Show", true);
        }
    }





    public void LoadDungConfirm()
    {
        // Resumes in the scene named by the loc preference.
        Fading.LoadScene(PlayerPrefs.GetString("loc"), false, true);
    }

    public void LoadDungCancel()
    {
        LoadDungWarn.SetActive(false);
        LoadNormal();
    }




    public void ButtonSkipTutorial()
    {
        // Setting tutorialCheck keeps LoadNormal from routing to the tutorial again.
        PlayerPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("base", false, false);
    }
    public void ButtonStartTutorial()
    {
        PlayerPrefs.SetInt("Endless", 0);
        PlayerPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("_tutorial_light", false, true);
    }

    public void ShowLoadWarning(bool show)
    {
        LoadWarning.SetActive(show);
    }

    public void LoadComplete()
    {
        // Buttons are disabled so the load cannot be started twice while the coroutine runs.
        foreach(Button b in LoadAsk.GetComponentsInChildren<Button>())
        {
            b.interactable = false;
        }
        LoadAsk.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveProcess");
        StartCoroutine(LoadCompleteCoroutine());
    }

    /// <summary>
    /// Reports through the callback whether a web request finished without error; any error counts
    /// as offline.
    /// </summary>
    IEnumerator checkInternetConnection(Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        yield return www;

        Debug.Log("www.Error: " + www.error);
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }

    IEnumerator LoadCompleteCoroutine()
    {

        SavingData SD = (SavingData)Resources.Load("Save");
        // loadFromCloud stays true unless TryLoadCoroutine chose the local save. Cloud loading is
        // polled every 0.05 s real time until isCloudDataLoaded turns true.
        if (loadFromCloud)
        {
            SD.LoadDataCloud(true);
            while (!SD.isCloudDataLoaded)
                yield return new WaitForSecondsRealtime(0.05f);
        }
        else
        {
            SD.LoadData();
        }

        PlayerPrefs.SetInt("loadAds", 1);
        PlayerPrefs.SetInt("dirArrow", 1);

        Debug.Log("CheckUltimateBonus: " + PlayerPrefs.GetInt("CheckUltimateBonus"));
        // One-time Ultimate bonus of 150 gems if bld_bers is above 0; CheckUltimateBonus is set
        // either way, so the check never repeats.
        if (PlayerPrefs.GetInt("Ultimate") == 1 && PlayerPrefs.GetInt("CheckUltimateBonus") == 0)
        {
            Debug.Log("BERS: " + PlayerPrefs.GetInt("bld_bers"));
            if (PlayerPrefs.GetInt("bld_bers") > 0)
            {
                PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 150);
            }
            PlayerPrefs.SetInt("CheckUltimateBonus", 1);
        }

        Fading.LoadScene("base", false, false);
    }
    // Update is called once per frame
    void Update ()
    {
	}

    
    public void LangButton(int index)
    {
        PlayerPrefs.SetInt("lang", index);
        LanguageManager.Instance.ChangeLanguage(index == 0 ? "en-US" : "ru-RU");
        LangChange.SetBool("Show", false);
        // Autosave is 1 here, while NewGameButton sets it to 0.
        PlayerPrefs.SetInt("Autosave", 1);
        // Existing saves go straight to the base; otherwise the player is asked about loading from
        // the cloud.
        if (PlayerPrefs.HasKey("bld_war"))
        {
            Fading.LoadScene("base", false, false);
        }
        else
        {
            LoadAsk.SetActive(true);
            LoadAsk.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_AskOnLoad");
        }
    }

    public void TryLoadFromCloud()
    {
        foreach (Button b in LoadAsk.GetComponentsInChildren<Button>())
        {
            b.interactable = false;
        }
        // Counts attempts, including the automatic retry from TryLoadCoroutine, whose timeout
        // branch reads this count.
        mainCloudCounter++;
        LoadAsk.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveProcess");

        StopCoroutine(TryLoadCoroutine());
        StartCoroutine(TryLoadCoroutine());
    }

    IEnumerator TryLoadCoroutine()
    {
        bool haveInternet = false;
        int counter = 0;

        yield return StartCoroutine(checkInternetConnection((isConnected) => {
            haveInternet = isConnected;
        }));


        // Sign-in is awaited for at most 81 polls of 0.04 s, about 3.2 s, and the flow then
        // continues whether or not it succeeded.
        if (haveInternet)
        {
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.Activate();
            while (!Social.localUser.authenticated)
            {
                Debug.Log("Try to auth... (counter = " + counter + ")");
                yield return new WaitForSecondsRealtime(0.04f);
                counter++;

                if (counter > 80)
                {
                    break;
                }

            }
        }

        SavingDataClass data = null;
        if (haveInternet)
        {
            SavingData SD = (SavingData)Resources.Load("Save");
            data = SD.GetDATA_Cloud();

            // Cloud data is polled every 0.1 s for up to 81 tries, about 8 s.
            counter = 0;
            while (true)
            {
                Debug.Log("Try to load data... (counter = " + counter + ")");
                yield return new WaitForSecondsRealtime(0.1f);
                counter++;
                if (SD.isCloudDataLoaded)
                    data = SD.GetDATA_Cloud();
                if (data != null)
                {
                    break;
                }

                if (counter > 80)
                {

                    // While mainCloudCounter is below 2, a timeout retries once and raises it to
                    // 2. A later timeout shows the failure panel and falls through to the local
                    // comparison below.
                    if (mainCloudCounter >= 2)
                    {
                        LoadAskFail.SetActive(true);
                        LoadAsk.SetActive(false);
                    }
                    else
                    {
                        haveInternet = false;
                        TryLoadFromCloud();
                        yield break;
                    }
                    break;
                }
            }
        }


        SavingDataClass dataLocal = SavingData.GetDATA;

        Debug.Log("data: " + (data == null ? false : true));
        Debug.Log("dataLocal: " + (dataLocal == null ? false : true));

        // Local data wins when cloud data is missing or when its guildLvl is strictly higher; a
        // tie keeps the cloud copy. haveInternet is forced true, so a local save is offered even
        // offline.
        if (dataLocal != null)
        {
            if (data == null)
            {
                data = dataLocal;
                loadFromCloud = false;
            }
            else
            if (dataLocal.guildLvl > data.guildLvl)
            {
                data = dataLocal;
                loadFromCloud = false;
            }

            haveInternet = true;
        }

        if (haveInternet && data != null)
        {
            ShowLoadWarning(true);

            Debug.Log("Load complete; Try to show warning... (counter = " + counter + ")");
            // The date reads day/month/year hour:minute with minutes zero-padded; for example,
            // hour 9 and minute 5 show 9:05.
            LoadWarning.GetComponentInChildren<Text>().text =
                LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning1-1") + " " +
                data.date_day + "/" + data.date_month + "/" + data.date_year + " " +
                data.date_hour + ":" + (data.date_minute < 10 ? "0" + data.date_minute.ToString() : data.date_minute.ToString()) +
                "\n (" + LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning2") + ": " + data.guildLvl + ") \n" + LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning3-1");
        }
        else
        {
            Debug.Log("Load fail; (counter = " + counter + ")");
            LoadAskFail.SetActive(true);
        }

        LoadAsk.SetActive(false);
    }

    public void NewGameButton()
    {
        PlayerPrefs.SetInt("Autosave", 0);
        NewGameStart();
    }

    public void NewGameStart()
    {
        LoadAsk.SetActive(false);
        LoadAskFail.SetActive(false);

        // Starting state after the settings reset; bld_war makes later launches treat this as an
        // existing save.
        SettingsManager.StaticResetAllSettings();
        PlayerPrefs.SetInt("bld_war", 1);
        PlayerPrefs.SetInt("bld_base", 1);
        PlayerPrefs.SetInt("catacombs", 1);
        PlayerPrefs.SetInt("loadAds", 1);
        PlayerPrefs.SetInt("dirArrow", 1);
        PlayerPrefs.SetInt("gems", 50);

        // Stores the current month, day and hour, with the year set one earlier.
        PlayerPrefs.SetInt("year", DateTime.Now.Year - 1);
        PlayerPrefs.SetInt("month", DateTime.Now.Month);
        PlayerPrefs.SetInt("day", DateTime.Now.Day);
        PlayerPrefs.SetInt("hour", DateTime.Now.Hour);
        PlayerPrefs.SetInt("HelloWorldWarrior120", 1);
        PlayerPrefs.SetInt("tutorialCheck", 1);

        Fading.LoadScene("_tutorial_light", false, true);
    }
}
