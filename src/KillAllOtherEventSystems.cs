/*
 * On wake, disables every EventSystem in the scene except the one on this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class KillAllOtherEventSystems : MonoBehaviour {
	void Awake () {
        EventSystem[] others = FindObjectsOfType<EventSystem>();
        foreach(EventSystem other in others) {
            if(other != GetComponent<EventSystem>()) {
                other.enabled = false;
            }
        }
    }
}
