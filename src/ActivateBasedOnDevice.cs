/*
 * Enables, disables or toggles its own GameObject once at start, depending on whether the device
 * model name contains TestString, compared without regard to case.
 */
using System;
using UnityEngine;

public class ActivateBasedOnDevice : MonoBehaviour
{
    public enum ActivateCommand
    {
        EnableGameObject,
        DisableGameObject,
        DoNothing,
        ToggleGameObject
    }

    public string TestString;

    [Space]
    public ActivateCommand OnMatch;
    public ActivateCommand OnNoMatch;

    private void Start()
    {
        string deviceId = SystemInfo.deviceModel;
        Debug.LogFormat("Checking device id \"{0}\" against test string \"{1}\"", deviceId, TestString);
        // IndexOf returns -1 when the text is absent. For example, the model "Pixel 7" lowercased
        // contains the test string "pixel" at index 0, so OnMatch runs.
        if (deviceId.ToLower().IndexOf(TestString.ToLower()) > -1)
        {
            DoCommand(OnMatch);
        }
        else
        {
            DoCommand(OnNoMatch);
        }
    }

    private void DoCommand(ActivateCommand cmd)
    {
        // DoNothing has no case, so it falls through the switch and leaves the active state as it
        // was.
        switch (cmd)
        {
            case ActivateCommand.EnableGameObject:
                gameObject.SetActive(true);
                break;
            case ActivateCommand.DisableGameObject:
                gameObject.SetActive(false);
                break;
            case ActivateCommand.ToggleGameObject:
                gameObject.SetActive(!gameObject.activeSelf);
                break;
        }
    }
}
