/*
 * Start and Enable have empty bodies, so this component has no effect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuGroup : MonoBehaviour {
	void Start() {
        
    }
	
    public void Enable(bool enable) {
        
    }
}
