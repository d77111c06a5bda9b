/*
 * Builds a toggle list with one entry for each boolean global variable, using the first toggle as
 * the template.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopulateFlagUI : MonoBehaviour {

    public FlagToggle first;
    // Use this for initialization
    void Start () {
        List<string> flagList = GlobalVariableManager.main.GetVariableNameList(typeof(bool));
        if(flagList.Count == 0) {
            return;
        }
        // The template shows the first flag, and each clone is placed beside it, its scale reset
        // to one, and bound to its own flag.
        first.flag = flagList[0];
        first.OnEnable();
        first.GetComponent<UnityEngine.UI.Text>().text = flagList[0];
        for(int i = 1; i < flagList.Count; i++) {
            FlagToggle newToggle = Instantiate(first);
            newToggle.transform.SetParent(first.transform.parent);
            newToggle.transform.localScale = Vector3.one;
            string flagName = flagList[i];
            newToggle.GetComponent<UnityEngine.UI.Text>().text = flagName;
            newToggle.flag = flagName;
            // The clone's own OnEnable already ran with the template's flag, so it is reloaded
            // once the name is set.
            newToggle.OnEnable();
        }
    }
}
