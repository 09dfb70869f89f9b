using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Shop screen: balance labels, currency exchange, money achievements and main/special navigation.
/// </summary>
public class ShopManager : MonoBehaviour
{
    public Text CoinsText1;
    public Text CoinsText2;
    public Text GemsText1;
    public Text GemsText2;
    public Button WatchAdsButton;
    //=== NAVIGATION =======================
    public Text SpecialNavButton;
    public Animator ShowAnim;
    bool main = false;

    //=== Common Started ===================
    private void Start()
    {
    }

    //=== OnDestroy ==========================
    private void OnDestroy()
    {
    }

    //=== Update ===========================
    private void FixedUpdate()
    {
    }

    //=== GemsToGold =======================
    public void GemsToGold()
    {
        UpdateMoneyText();
    }

    //=== GoldToGems =======================
    public void GoldToGems()
    {
        // 2000 gold buys 25 gems, which is 80 gold per gem.
        PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 25);
        PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - 2000);
        UpdateMoneyText();
    }

    //=== UpdateMoneyText ==================
    public void UpdateMoneyText()
    {
        // "0,0" pads to at least two digits, so values below 10 are printed plainly to avoid "05".
        // From 10 up, thousands are grouped: 1234567 becomes "1,234,567".
        CoinsText1.text = PlayerPrefs.GetInt("money") < 10 ? PlayerPrefs.GetInt("money").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("money"));
        CoinsText2.text = PlayerPrefs.GetInt("money") < 10 ? PlayerPrefs.GetInt("money").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("money"));
        GemsText1.text = PlayerPrefs.GetInt("gems") < 10 ? PlayerPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("gems"));
        GemsText2.text = PlayerPrefs.GetInt("gems") < 10 ? PlayerPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("gems"));

        //=== Achievements Handler =========
        if (Social.localUser.authenticated)
        {
            if (PlayerPrefs.GetInt("money") > 25000 && PlayerPrefs.GetInt("achievement_pocket_money") == 0)
            {
                Social.ReportProgress("ACHIEVEMENT_POCKET_MONEY_ID", 100.0f, (bool success) => {
                    if (success)
                        PlayerPrefs.SetInt("achievement_pocket_money", 1);
                });
            }
            if (PlayerPrefs.GetInt("money") > 50000 && PlayerPrefs.GetInt("achievement_banker") == 0)
            {
                Social.ReportProgress("ACHIEVEMENT_BANKER_ID", 100.0f, (bool success) => {
                    if (success)
                        PlayerPrefs.SetInt("achievement_banker", 1);
                });
            }
            if (PlayerPrefs.GetInt("money") > 200000 && PlayerPrefs.GetInt("achievement_golden_mountains") == 0)
            {
                Social.ReportProgress("ACHIEVEMENT_GOLDEN_MOUNTAINS_ID", 100.0f, (bool success) => {
                    if (success)
                        PlayerPrefs.SetInt("achievement_golden_mountains", 1);
                });
            }
            if (PlayerPrefs.GetInt("money") > 1000000 && PlayerPrefs.GetInt("achievement_underground_king") == 0)
            {
                Social.ReportProgress("ACHIEVEMENT_UNDERGROUND_KING_ID", 100.0f, (bool success) => {
                    if (success)
                        PlayerPrefs.SetInt("achievement_underground_king", 1);
                });
            }
        }
    }

    //=== ShowAds ==========================
    public void ShowAds()
    {
    }

    //=== ShowSpecial ======================
    public void ShowSpecial()
    {
        // main starts false, so the first press shows the main view. The label names the view the
        // next press will show.
        if (main)
        {
            ShowAnim.SetTrigger("ShowSpecial");
            SpecialNavButton.text = "MAIN";
            main = false;
        }
        else
        {
            ShowAnim.SetTrigger("ShowMain");
            SpecialNavButton.text = "SPECIAL";
            main = true;
        }
    }

    //=== Hide =============================
    public void Hide()
    {
        ShowAnim.SetTrigger("Hide");
    }
}
