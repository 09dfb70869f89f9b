/*
 * Stairs that lead one floor deeper: using them plays a sound, saves prefs, raises both depth
 * counters and reloads the current scene through the loading scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UO_Stairs : IUO
{
    private GameManager GM;

    public override void Initialize()
    {
        GM = FindObjectOfType<GameManager>();
    }

    public override void OnUse()
    {
        if (GM.SFX != null)
            GM.SFX.PlaySFX(GM.UseStairsSFX, transform.position);
        GM.SavePrefs();
        PlayerPrefs.SetInt("curDeep", PlayerPrefs.GetInt("curDeep", 1) + 1);
        PlayerPrefs.SetInt("realDeep", PlayerPrefs.GetInt("realDeep") + 1);
        Fading.LoadScene(SceneManager.GetActiveScene().name, true);
    }
}
