/*
 * Drives a tutorial speech bubble on the right or left that steps through an array of messages.
 * ShowMessage plays the show clip, writes the first message with a continue hint chosen by input
 * type and language, and turns on the camera's dialogue offset. RequestMessage, called by Space in
 * Update or from outside, either moves to the next message or plays the hide clip. When it hides
 * the bubble, it tells ScriptManager the tutorial ended and clears the offset. SetHandPosition
 * places a pointer hand given in 1280×800 reference coordinates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System.Collections;

public class TutorialNew : MonoBehaviour {
    private CameraController _cc;
    /// <summary>
    /// Looks the controller up again whenever the cached one is missing or destroyed.
    /// </summary>
    private CameraController CC {
        get {
            if (!_cc) {
                _cc = FindObjectOfType<CameraController>();
            }
            return _cc;
        }
        set {
            _cc = value;
        }
    }
    private ScriptManager Manager;
    /// <summary>
    /// Names of Animation clips that show, swap and hide the bubble on each side.
    /// </summary>
    public string show = "tutorial_show";
    public string change = "tutorial_change";
    public string hide = "tutorial_hide";
    public string showLeft = "tutorial_showLeft";
    public string changeLeft = "tutorial_changeLeft";
    public string hideLeft = "tutorial_hideLeft";
    public Text tutorialText, tutorialTextLeft;
    public Transform Hand;
    string[] strs;

    Animation animator;
    int index;
    void Awake() {
        animator = GetComponent<Animation>();
        CC = FindObjectOfType<CameraController>();
        Manager = FindObjectOfType<ScriptManager>();
    }
    bool right, showed, canClose = true;
    /// <summary>
    /// An empty array leaves the bubble unchanged and only updates canClose. With canClose false
    /// the hint is left out, and only RequestMessage(true) can advance.
    /// </summary>
    public void ShowMessage(string[] strs, bool canClose = true, bool right = true /*if false, then it's on left*/) {
        if (strs.Length > 0) {
            showed = true;
            this.right = right;
            index = 0;
            string closeString = string.Empty;
            // A lang preference of 0 selects the English hint; any other value selects the Russian
            // one.
            if (GameManager.Instance.inputType == GameManager.InputTypes.PC) {
                closeString = PlayerPrefs.GetInt("lang") == 0 ? "\n\n<color=white> -press SPACE to continue- </color>" : "\n\n<color=white> -нажмите ПРОБЕЛ чтобы продолжить- </color>";
            } else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD) {
                closeString = PlayerPrefs.GetInt("lang") == 0 ? "\n\n<color=white> -press A to continue- </color>" : "\n\n<color=white> -нажмите A чтобы продолжить- </color>";
            } else {
                closeString = PlayerPrefs.GetInt("lang") == 0 ? "\n\n<color=white> -press to continue- </color>" : "\n\n<color=white> -нажмите чтобы продолжить- </color>";
            }
            if (right) {
                animator.Play(show);
                tutorialText.text = strs[index] + (canClose ? closeString : string.Empty);
            } else {
                print("showLeft");
                animator.Play(showLeft);
                tutorialTextLeft.text = strs[index] + (canClose ? closeString : string.Empty);
            }
            CC.dialogueOffset = true;
            this.strs = strs;
        }
        this.canClose = canClose;
    }

    public void Update() {
        if (showed && Input.GetKeyDown(KeyCode.Space)) {
            RequestMessage();
        }
    }

    /// <summary>
    /// Moving past the last message plays the hide clip and ends the tutorial. ShowMessage must
    /// already have set strs, since index is compared with its length.
    /// </summary>
    public void RequestMessage(bool closeAnyway = false) {
        if (!canClose && !closeAnyway)
            return;

        index++;
        if (strs.Length > index) {
            animator.Play(right ? change : changeLeft);
            // The coroutine waits ten frames before writing the next message, so the text swaps
            // after the change clip has started.
            StartCoroutine(ChangeTextCoroutine());
        } else {
            animator.Play(right ? hide : hideLeft);
            Manager.EndOfTutorial();
            CC.dialogueOffset = false;
            showed = false;
        }
    }

    public void SetHandPosition(Vector2 position, Vector3 angle) {
        // Scales from the 1280×800 reference to the screen resolution; (640, 400) on a 1920×1080
        // screen becomes (960, 540).
        position.x /= 1280;
        position.y /= 800;

        position.x *= Screen.currentResolution.width;
        position.y *= Screen.currentResolution.height;

        Hand.GetComponent<RectTransform>().localPosition = position;
        Hand.GetComponent<RectTransform>().localRotation = Quaternion.Euler(angle);
    }
    IEnumerator ChangeTextCoroutine() {
        for (int i = 0; i < 10; i++) {
            yield return null;
        }
        string closeString = string.Empty;
        if (GameManager.Instance.inputType == GameManager.InputTypes.PC) {
            closeString = PlayerPrefs.GetInt("lang") == 0 ? "\n\n<color=white> -press SPACE to continue- </color>" : "\n\n<color=white> -нажмите ПРОБЕЛ чтобы продолжить- </color>";
        } else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD) {
            closeString = PlayerPrefs.GetInt("lang") == 0 ? "\n\n<color=white> -press A to continue- </color>" : "\n\n<color=white> -нажмите A чтобы продолжить- </color>";
        } else {
            closeString = PlayerPrefs.GetInt("lang") == 0 ? "\n\n<color=white> -press to continue- </color>" : "\n\n<color=white> -нажмите чтобы продолжить- </color>";
        }
        if (right) {
            tutorialText.text = strs[index] + (canClose ? closeString : string.Empty);
        } else {
            tutorialTextLeft.text = strs[index] + (canClose ? closeString : string.Empty);
        }
    }
}
