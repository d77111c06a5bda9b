/*
 * Plays one-shot UI sounds when the button is submitted, cancelled, selected or clicked, and a
 * pointer click plays the submit sound. A static flag shared by every instance lets the next
 * select event, on any button, stay silent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//for buttons that emit a sound when clicked/pressed/selected
public class ButtonAudio : MonoBehaviour, ICancelHandler, ISubmitHandler, ISelectHandler, IPointerClickHandler {
    public AudioSource onSubmit;
    public AudioSource onCancel;
    public AudioSource onSelect;

    public static bool dontPlayNextSelect = false;

    public void OnCancel(BaseEventData data) {
        onCancel.PlayOneShot(onCancel.clip);
    }
    public void OnSubmit(BaseEventData data) {
        onSubmit.PlayOneShot(onSubmit.clip);
    }
    public void OnSelect(BaseEventData data) {
        // The flag clears on its first use, so each time it is set only one select is muted.
        if(dontPlayNextSelect) {
            dontPlayNextSelect = false;
        } else {
            onSelect.PlayOneShot(onSelect.clip);
        }
        
    }

    public void OnPointerClick(PointerEventData data) {
        OnSubmit(data);
    }
}
