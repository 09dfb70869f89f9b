using UnityEngine;
using UnityEngine.SceneManagement;

// Scene change through the loading scene: LoadingManager there loads PlayerPrefs "sceneName".
public static class Fading
{
    public const string loadingScene = "loading";

    public static void LoadScene(string scene, bool savePrefs, bool fade = false)
    {
        Time.timeScale = 1f;
        PlayerPrefs.SetString("sceneName", scene);
        if (savePrefs)
            PlayerPrefs.Save();
        SceneManager.LoadScene(loadingScene);
    }
}
