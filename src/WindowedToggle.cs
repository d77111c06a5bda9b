/*
 * Keeps a toggle in step with windowed mode: Start shows the inverse of full screen, and
 * SetWindowed turns full screen off when on and records it in PlayerPrefs under is_windowed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window Toggle
/// </summary>
public class WindowedToggle : MonoBehaviour
{
    private void Start()
    {
        if(GetComponent<Toggle>() != null)
        {
            GetComponent<Toggle>().isOn = !Screen.fullScreen;
        }
    }

    public void SetWindowed(bool on)
    {
        Screen.fullScreen = !on;
        PlayerPrefs.SetInt("is_windowed", (on ? 1 : 0));
    }
}
