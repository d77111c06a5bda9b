/*
 * References inside the button canvas prefab that EnvironmentAction sets up and animates.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnvironmentActionButtonCanvas : MonoBehaviour
{
    [Header("Internal Refernces")]
    public Text ActionButtonText;
    public Button ActionButton;
    public Canvas Canvas;
    public RectTransform RectTransform;
}
