/*
 * Crossfades four music layers (drums, strings, drone and brass), each backed by a pair of
 * AudioSources used in turn. Each SyncedPlay method loads the new clip into the idle source of its
 * pair and copies the sample position from the active one. It then starts the new source, fades
 * the active one toward 0 and the new one toward 0.5 over the given time, and flips that layer's
 * flag. Other code reaches the component through the static main, which is set only in Start.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public AudioSource drums;
    public AudioSource strings;
    public AudioSource drone;
    public AudioSource brass;

    public AudioSource drums2;
    public AudioSource strings2;
    public AudioSource drone2;
    public AudioSource brass2;

    /// <summary>
    /// True when the first source of the pair is the one currently heard. All flags start false, so
    /// the first call on a layer loads its first source and syncs it to the second.
    /// </summary>
    bool usingDrums1;
    bool usingStrings1;
    bool usingDrone1;
    bool usingBrass1;

    public static MusicManager main = null;

    void Start(){
        main = this;
    }

    public void SyncedPlayDrums(AudioClip clip, float time){
        if (usingDrums1) {
            drums2.clip = clip;
            // The outgoing source's timeSamples is copied before Play so the incoming clip sits at
            // the same sample offset, keeping the layers aligned across the swap.
            drums2.timeSamples = drums.timeSamples;
            drums2.Play();
            drums.Fade (0f, time);
            drums2.Fade (0.5f, time);
            usingDrums1 = false;
        }else{
            drums.clip = clip;
            drums.timeSamples = drums2.timeSamples;
            drums.Play();
            drums2.Fade (0f, time);
            drums.Fade (0.5f, time);
            usingDrums1 = true;
        }
    }

    public void SyncedPlayStrings(AudioClip clip, float time){
        if (usingStrings1) {
            strings2.clip = clip;
            strings2.timeSamples = strings.timeSamples;
            strings2.Play();
            strings.Fade (0f, time);
            strings2.Fade (0.5f, time);
            usingStrings1 = false;
        }else{
            strings.clip = clip;
            strings.timeSamples = strings2.timeSamples;
            strings.Play();
            strings2.Fade (0f, time);
            strings.Fade (0.5f, time);
            usingStrings1 = true;
        }
    }

    public void SyncedPlayDrone(AudioClip clip, float time){
        if (usingDrone1) {
            drone2.clip = clip;
            drone2.timeSamples = drone.timeSamples;
            drone2.Play();
            drone.Fade (0f, time);
            drone2.Fade (0.5f, time);
            usingDrone1 = false;
        }else{
            drone.clip = clip;
            drone.timeSamples = drone2.timeSamples;
            drone.Play();
            drone2.Fade (0f, time);
            drone.Fade (0.5f, time);
            usingDrone1 = true;
        }
    }

    public void SyncedPlayBrass(AudioClip clip, float time){
        if (usingBrass1) {
            brass2.clip = clip;
            brass2.timeSamples = brass.timeSamples;
            brass2.Play();
            brass.Fade (0f, time);
            brass2.Fade (0.5f, time);
            usingBrass1 = false;
        }else{
            brass.clip = clip;
            brass.timeSamples = brass2.timeSamples;
            brass.Play();
            brass2.Fade (0f, time);
            brass.Fade (0.5f, time);
            usingBrass1 = true;
        }
    }
}
