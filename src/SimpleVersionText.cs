/*
 * Shows the application version in this object's Text once, on wake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SimpleVersionText : MonoBehaviour {
    private void Awake() {
        GetComponent<Text>().text = Application.version + "";
    }
}
