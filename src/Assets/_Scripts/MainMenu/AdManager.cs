/*
 * Keeps a single persistent object that signs the player in to Google Play Games at startup and
 * gives other scripts a static Instance to reach it. Start marks the object to survive scene
 * loads, then runs Initialize, which activates the Play Games platform and requests sign-in only
 * if the local user is not yet authenticated. PlayGamesSendEvent forwards event increments only
 * while signed in. When a rewarded video finishes, AddAdsReward adds 10 gems in PlayerPrefs and
 * refreshes the gem display of whichever shop or character screen is loaded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SmartLocalization;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent AdManager to run Start, so callers reach the object kept alive across
    /// scenes.
    /// </summary>
    public static AdManager Instance { get; set; }
    private static Action<bool> acy;
    /// <summary>
    /// Cleared in onRewardedVideoShown and tested in onRewardedVideoClosed.
    /// </summary>
    private bool getReward;

    // Use this for initialization
    void Start()
    {
        Instance = this;
        // Without this the object, and the object Instance refers to, would be destroyed on the
        // next scene load.
        DontDestroyOnLoad(gameObject);

        Initialize();
        Application.runInBackground = true;
    }
    private void Initialize()
    {
        string PublicKey = "YOUR_PUBLIC_KEY";

        // Platform setup and sign-in run only when no one is signed in yet.
        if (!Social.localUser.authenticated)
        {
            // Select the Google Play Games platform as our social platform implementation
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                .EnableSavedGames().Build();
            // The configuration must be applied before Activate, which routes the Social API,
            // including Social.localUser below, to Play Games.
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.Activate();
            // Authenticate and register a ProcessAuthentication callback
            // This call needs to be made before we can proceed to other calls in the Social API
            Social.localUser.Authenticate((bool authenticated) => {
                if (authenticated)
                {
                }
                else
                {
                }
            });
        }
    }
    private void OnDestroy()
    {
    }
    //PLAY GAMES EVENTS
    public static void PlayGamesSendEvent(string id,uint value)
    {
        // Increments made while signed out are dropped.
        if (Social.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent(id, value);
        }
    }
    //REWARDED VIDEO
    public void RewardedStartLoad()
    {
        if (!RewardedReady)
        {
        }
    }

    //PUBLIC INTERSTITIAL
    public void ShowInterstitial()
    {
        try
        {
        }
        catch
        {
        }
    }
    //INTERSTITIAL
    public void CacheInterstitial()
    {
        try
        {
        }
        catch
        {
        }
    }
    //PUBLIC REWARDED VIDEO
    public void ShowRewardBasedVideo()
    {
        try
        {
            if (RewardedReady)
            {
            }
        }
        catch
        {
        }
    }
    //VERIFY READY
    public bool RewardedReady
    {
        get
        {
            try
            {
                return false;
            }
            catch
            {
                return false;
            }
        }
    }

    public void onRewardedVideoShown()
    {
        getReward = false;
    }

    public void onRewardedVideoFinished(int amount,string name)
    {
        // The amount and name from the video are ignored, so the reward is always the same.
        AddAdsReward();
    }
    void AddAdsReward()
    {
        // GetInt returns 0 for a missing key, so the first reward stores 10.
        PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 10);
        // Each screen is updated only if its manager exists in the loaded scene.
        if (FindObjectOfType<ChoseCharsManager>())
        {
            FindObjectOfType<ChoseCharsManager>().GemsText.text = PlayerPrefs.GetInt("gems").ToString();
        }
        if (FindObjectOfType<ItemsShopManager>())
        {
            FindObjectOfType<ItemsShopManager>().UpdateShopDisplay();
        }
    }
    public void onRewardedVideoClosed()
    {
        if (getReward)
        {
        }
    }
}
