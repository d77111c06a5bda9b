/*
 * Fills this object's Text from BuildManager in Awake with the full version name. Unless
 * versionOnly is set, it also adds the scheme name and each custom define on its own line.
 */
using UnityEngine;
using UnityEngine.UI;
using VelveZo.Build;

/// <summary>
/// RequireComponent Text
/// </summary>
[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour
{
    // Display only version?
    public bool versionOnly = false;

    private void Awake()
    {
        GetComponent<Text>().text = BuildManager.main.fullVersionName;

        if (!versionOnly)
        {
            GetComponent<Text>().text += "\nSCHEME: " + BuildManager.main.schemeName;

            GetComponent<Text>().text += "\nOPTIONS: \n";

            foreach (string option in BuildManager.main.customDefines)
            {
                GetComponent<Text>().text += option + "\n";
            }
        }
    }
}
