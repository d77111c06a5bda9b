using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Applies the pitch every frame, so it can be animated from outside.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SetAudioPitch: MonoBehaviour {
    public float pitch = 1;
    // Update is called once per frame
    void Update () {
        GetComponent<AudioSource>().pitch = pitch;
    }
}
