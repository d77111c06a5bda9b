/*
 * Each time the component is enabled, it sets the Image's sprite to the glyph for one controller
 * action, chosen by the current control mode and device style.
 */
using UnityEngine;
using InControl;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class ControllerButtonSprite : MonoBehaviour {
    public InputControlType controllerAction = InputControlType.Action1;

    private void OnEnable() {
        ChooseSprite();
    }

    private void ChooseSprite() {
        // This is null when no database entry maps this action, and then nothing changes.
        ControllerSpritesEntry data = ControllerButtonSpriteManager.GetSpritesForAction(controllerAction);
        if(data != null) {
            Sprite s = null;
            if(ControlModeManager.main.controlMode == ControlMode.Controller) {
                // Only a UnityInputDevice picks a sprite; another device type keeps the old one.
                UnityInputDevice device = InputManager.ActiveDevice as UnityInputDevice;
                if(device != null) {
                    // In controller mode, Xbox 360 and Xbox One use the Xbox sprite, PlayStation 2
                    // to 4 use the PS sprite, and any other style uses the generic sprite;
                    // otherwise the keyboard sprite is used.
                    switch(device.DeviceStyle) {
                        case InputDeviceStyle.Xbox360:
                        case InputDeviceStyle.XboxOne:
                            s = data.xboxSprite;
                            break;
                        case InputDeviceStyle.PlayStation2:
                        case InputDeviceStyle.PlayStation3:
                        case InputDeviceStyle.PlayStation4:
                            s = data.psSprite;
                            break;
                        default:
                            s = data.genericSprite;
                            break;
                    }
                }
            } else {
                s = data.keyboardSprite;
            }
            // If the chosen sprite is missing, the Image keeps its current sprite instead of going
            // blank.
            if(s != null) {
                GetComponent<UnityEngine.UI.Image>().sprite = s;
            }
        }
    }
}
