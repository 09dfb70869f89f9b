// The `mainMenu` scene as the Unity scene holds it.
using UnityEngine;
using UnityEngine.UI;

public static class MainMenuScene
{
    public static void Build()
    {
        Transform canvas = Kit.Canvas();
        MainMenuManager mm = Kit.Obj<MainMenuManager>("MainMenuManager");
        mm.CAMERA = Resources.Load<GameObject>("CAMERA");
        mm.AD_MANAGER = Resources.Load<GameObject>("AD_MANAGER");

        // The language panel slides in while the Animator's bool `Show` is on.
        GameObject lang = Kit.UI("LangChange", canvas, typeof(Animator), typeof(ShowClip));
        mm.LangChange = lang.GetComponent<Animator>();
        Transform langPanel = Kit.UI("LangPanel", lang.transform).transform;
        lang.GetComponent<ShowClip>().panel = langPanel.gameObject;
        langPanel.gameObject.SetActive(false);
        Label(Kit.Button("LangButton_en", langPanel, () => mm.LangButton(0)), "English");
        Label(Kit.Button("LangButton_ru", langPanel, () => mm.LangButton(1)), "Русский");

        // The texts the code sets come first: it writes GetComponentInChildren<Text>().
        GameObject ask = Panel("LoadAsk", canvas);
        Label(Kit.Button("ButtonLoad", ask.transform, mm.TryLoadFromCloud), "Load");
        Label(Kit.Button("ButtonNewGame", ask.transform, mm.NewGameButton), "New game");
        mm.LoadAsk = ask;

        // Confirming or trying again shows LoadAsk again as the "please wait" box that the code writes to.
        GameObject warning = Panel("LoadWarning", canvas);
        Label(Kit.Button("ButtonLoadConfirm", warning.transform, () => { mm.ShowLoadWarning(false); ask.SetActive(true); mm.LoadComplete(); }), "Load");
        Label(Kit.Button("ButtonNewGame", warning.transform, mm.NewGameButton), "New game");
        mm.LoadWarning = warning;

        GameObject fail = Panel("LoadAskFail", canvas, "No save was found.");
        Label(Kit.Button("ButtonRetry", fail.transform, () => { fail.SetActive(false); ask.SetActive(true); mm.TryLoadFromCloud(); }), "Try again");
        Label(Kit.Button("ButtonNewGame", fail.transform, mm.NewGameButton), "New game");
        mm.LoadAskFail = fail;

        GameObject dung = Panel("LoadDungWarn", canvas, "Continue the dungeon you left?");
        Label(Kit.Button("LoadDungConfirm", dung.transform, mm.LoadDungConfirm), "Continue");
        Label(Kit.Button("LoadDungCancel", dung.transform, mm.LoadDungCancel), "Cancel");
        mm.LoadDungWarn = dung;

        GameObject tutorial = Panel("LoadTutorial", canvas, "Play the tutorial?");
        Label(Kit.Button("ButtonStartTutorial", tutorial.transform, mm.ButtonStartTutorial), "Tutorial");
        Label(Kit.Button("ButtonSkipTutorial", tutorial.transform, mm.ButtonSkipTutorial), "Skip");
        tutorial.SetActive(false);
        mm.LoadTutorial = tutorial;
    }

    static GameObject Panel(string name, Transform canvas, string message = "")
    {
        GameObject panel = Kit.UI(name, canvas, typeof(Image));
        Kit.Text("Message", panel.transform, message);
        return panel;
    }

    static void Label(Button button, string text)
    {
        Kit.Text("Text", button.transform, text);
    }

    // The language panel's clip: the panel is on screen while the Animator's bool `Show` is on.
    class ShowClip : MonoBehaviour
    {
        public GameObject panel;

        void LateUpdate()
        {
            panel.SetActive(GetComponent<Animator>().GetBool("Show"));
        }
    }
}
