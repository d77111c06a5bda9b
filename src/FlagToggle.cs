/*
 * Binds a UI Toggle to a named boolean global flag, loading the flag on enable and writing it back
 * on toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagToggle : MonoBehaviour {

    [GlobalVariableBool]
    public string flag = string.Empty;

	public void OnEnable () {
        GetComponent<Toggle>().isOn = GlobalVariableManager.main.GetFlag(flag);
    }
	
    public void OnToggle(bool on) {
        GlobalVariableManager.main.SetFlag(flag, on);
    }
}
