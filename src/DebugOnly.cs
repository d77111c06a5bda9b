/*
 * Removes its whole GameObject at Awake unless this is a debug build.
 */
using UnityEngine;

public class DebugOnly : MonoBehaviour {

	void Awake () {
		if(!Debug.isDebugBuild){
			Destroy(this.gameObject);
		}
	}
}
