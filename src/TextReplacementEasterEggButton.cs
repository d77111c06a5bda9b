/*
 * Toggles the text-replacement easter egg on click, turning the button upside down while it is on.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class TextReplacementEasterEggButton : MonoBehaviour
{
    void Start()
    {
        var button = GetComponent<UnityEngine.UI.Button>();
        button.onClick.AddListener(ToggleEasterEgg);

        if (RalraniaTextReplacements.IsEasterEggEnabled)
        {
            // Starts flipped when the easter egg is already on, so the button matches the shared
            // state.
            transform.localEulerAngles = new Vector3(0f, 0f, 180f);
        }
    }

    void ToggleEasterEgg()
    {
        // Stops any running tween on the transform so fast clicks don't stack rotations.
        DOTween.Kill(transform, false);
        if (RalraniaTextReplacements.ToggleEasterEgg())
        {
            transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 0.2f).SetEase(Ease.OutBack);
            transform.DOPunchScale(Vector3.one * 0.05f, 4f, 5, 1f);
        }
        else
        {
            transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.2f).SetEase(Ease.OutBack);
            transform.DOPunchScale(Vector3.one * 0.05f, 4f, 5, 1f);
        }
    }
}
