/*
 * Sets panelPress, which PlayerController reads, from the Run binding, the joystick's run state or
 * touches on this panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RightPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public bool panelPress;
    Vector2 oldPos;
    GameManager GM;
    UltimateJoystick UJ;
    // Use this for initialization
    void Start() {
        GM = FindObjectOfType<GameManager>();
        UJ = UltimateJoystick.GetUltimateJoystick("Movement");
    }

    // Update is called once per frame
    void Update() {
        // && binds tighter than ||, so the Run key counts only while UseButton is inactive, and
        // with touchscreen stick-run the joystick's run flag decides.
        if(KeyBinding.GetButtonDown((int)AllButtons.Run) && !GM.UseButton.IsActive() ||
            (GM.inputType == GameManager.InputTypes.TOUCHSCREEN && UJ && (UJ.stickRun && UJ.run))) {
            panelPress = true;
        } else if(KeyBinding.GetButtonUp((int)AllButtons.Run) && !GM.UseButton.IsActive() ||
            (GM.inputType == GameManager.InputTypes.TOUCHSCREEN && UJ && (UJ.stickRun && !UJ.run))) {
            panelPress = false;
        }
    }

    void FixedUpdate() {

    }

    public void OnPointerDown(PointerEventData eventData) {
        // Pointer presses drive panelPress only on touchscreen without stick-run or with on-screen
        // arrows; other modes use the Update path.
        if((GM.inputType == GameManager.InputTypes.TOUCHSCREEN && !UJ.stickRun) || GM.inputType == GameManager.InputTypes.ARROWS) {
            panelPress = true;
            oldPos = eventData.pressPosition;
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if((GM.inputType == GameManager.InputTypes.TOUCHSCREEN && !UJ.stickRun) || GM.inputType == GameManager.InputTypes.ARROWS) {
            panelPress = false;
        }
    }

}
