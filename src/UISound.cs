/*
 * Sets this object's AudioSource to keep playing while the listener is paused and to skip reverb
 * zones.
 */
using UnityEngine;

/// <summary>
/// RequireComponent AudioSource
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class UISound : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<AudioSource>().ignoreListenerPause = true;
        GetComponent<AudioSource>().bypassReverbZones = true;
    }
}
