/*
 * Component with an empty ITransformOverride hook, so it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HierarchyFolder : MonoBehaviour, ITransformOverride {

    public void OnTransformGUI(Transform t) {
        
    }
}
