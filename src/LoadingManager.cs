/*
 * Shows a loading screen that localizes its labels, picks a random unseen tip and animates a
 * progress bar before switching to the scene named by the sceneName preference. Start calls
 * LoadLevel, which shows a tip and starts a coroutine. The coroutine fills the bar with simulated
 * progress and only then begins the real asynchronous load. Update fades the tip in and pulses the
 * loading label every frame.
 */
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
    public Image ProgressBar;
    public Text loadingText;
    public Text loadingTextProgress;

    public string[] TipsArrayString;
	public Text TipsArrayText;
	private int tipsIndex;
	private List<int> oldIndexArray;

	private float progress;

	public bool pause;


	private AsyncOperation operation;
	private float timeNextTip = 3f;

	void Start()
	{
		oldIndexArray = new List<int>();

		// Preference value 0 selects en-US; any other value selects ru-RU.
		LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetInt("lang") == 0 ? "en-US" : "ru-RU");

        LoadLevel(PlayerPrefs.GetString("sceneName"));

        print("scene name: " + PlayerPrefs.GetString("sceneName"));
    }

    void Update()
    {
        if (TipsArrayText.color.a < 1)
        {
            // Moves alpha 5% of the remaining gap toward opaque white each frame; NextTip sets the
            // color to clear, so each new tip fades in.
            TipsArrayText.color = Color.Lerp(TipsArrayText.color, Color.white, 0.05f);
        }
        loadingText.text = LanguageManager.Instance.GetTextValue("ui_loading") + "...";
        // PingPong over 0.6 keeps alpha between 0.35 and 0.95.
        loadingText.color = new Color(1, 1, 1, Mathf.PingPong(Time.time, 0.6f) + 0.35f);
    }

    public void LoadLevel(string scene)
    {
		NextTip();
		print(scene);
		StartCoroutine(LoadAsynchronously(scene));
    }

    IEnumerator LoadAsynchronously(string sceneName)
    {
        progress = 0;
        // Simulated progress climbs by random steps of 0.01–0.05 about every 0.005 s real time
        // until it reaches 0.8; the real load has not started yet.
        while (progress < 0.8)
        {
            ProgressBar.fillAmount = progress;
            loadingTextProgress.text = ((int)(progress * 100)).ToString() + "%";
            progress += UnityEngine.Random.Range(0.01f,0.05f);
            yield return new WaitForSecondsRealtime(0.005f);
        }
        operation = SceneManager.LoadSceneAsync(sceneName);
        // With pause set, the scene loads but is not activated.
        operation.allowSceneActivation = !pause;

        progress = 0.95f + UnityEngine.Random.Range(0, 0.05f);
        ProgressBar.fillAmount = progress;
        loadingTextProgress.text = ((int)(progress * 100)).ToString() + "%";
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.SetInt("maxRaids", PlayerPrefs.GetInt("maxRaids") + 1);
        PlayerPrefs.SetInt("NewItem", 0);
        PlayerPrefs.SetInt("clearsList", 0);
        // maxDeep keeps the highest realDeep + 1 seen; for example, realDeep 4 with maxDeep 3
        // gives maxDeep 5.
        if (PlayerPrefs.GetInt("realDeep") + 1 > PlayerPrefs.GetInt("maxDeep"))
        {
            PlayerPrefs.SetInt("maxDeep", PlayerPrefs.GetInt("realDeep") + 1);
        }
    }
	private void NextTip()
	{
		int index = 0;
		int watchdog = 0;
		// Draws at most 40 random indices looking for one not yet shown; if every draw repeats, it
		// returns and the current tip stays.
		do
		{
			index = UnityEngine.Random.Range(0, TipsArrayString.Length);
			watchdog++;
			if (watchdog > 40)
				return;
		} while (oldIndexArray.Contains(index));

		TipsArrayText.text = LanguageManager.Instance.GetTextValue(TipsArrayString[index]);
		TipsArrayText.gameObject.SetActive(true);
		TipsArrayText.color = Color.clear;
		oldIndexArray.Add(index);
		tipsIndex++;
		timeNextTip = Time.time + 3f;
	}
}
