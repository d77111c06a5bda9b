/*
 * Holds the fade group and the text that the console sets for one line.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleLine : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public Text MessageText;
}
