using UnityEngine;

/// <summary>
/// An editor hook: a component that draws its own transform inspector.
/// </summary>
public interface ITransformOverride {
    void OnTransformGUI(Transform t);
}
