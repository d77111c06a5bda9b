/*
 * Routes the sibling AudioSource into one of the audio manager's mixer groups, chosen by the
 * inspector-set Type. Start runs as a coroutine: it waits frame by frame until the game manager
 * and its controller both exist, then assigns the output group once and ends. Changing Type after
 * that has no effect.
 */
using UnityEngine;
using VelveZo.Core.GameInstancing;
using System.Collections;

/// <summary>
/// Links an audio source to its designated audio mixer parent at runtime.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioMixerLinker : MonoBehaviour
{
    /// <summary>
    /// The type an audio game object represents.
    /// </summary>
    public enum AudioType
    {
        /// <summary>
        /// None has no branch in Start, so the source keeps whatever output group it already had.
        /// </summary>
        None,

        Effects,
        SceneEffects,
        Music,

        Drums,
        Strings,
        Drone,
        Brass
    }

    public AudioType Type;

    /// <summary>
    /// Returning IEnumerator makes Unity run Start as a coroutine, so it can wait across frames
    /// instead of running before the game manager is set up.
    /// </summary>
    private IEnumerator Start()
    {
        while(GameManager.main == null || GameManager.main.gameController == null)
        {
            yield return null;
        }

        var audioSource = GetComponent<AudioSource>();
        if(GameManager.main != null)
        {
            // The controller is cast to RalraniaGameController because the mixer groups are read
            // from its audioManager. Each named Type takes the group of the matching name.
            var gameController = GameManager.main.gameController as RalraniaGameController;
            if(Type == AudioType.Effects)
            {
                audioSource.outputAudioMixerGroup = gameController.audioManager.EffectsMixerGroup;
            }
            else if(Type == AudioType.SceneEffects)
            {
                audioSource.outputAudioMixerGroup = gameController.audioManager.SceneEffectsMixerGroup;
            }
            else if(Type == AudioType.Music)
            {
                audioSource.outputAudioMixerGroup = gameController.audioManager.MusicMixerGroup;
            }
            else if(Type == AudioType.Drums)
            {
                audioSource.outputAudioMixerGroup = gameController.audioManager.DrumsMixerGroup;
            }
            else if(Type == AudioType.Strings)
            {
                audioSource.outputAudioMixerGroup = gameController.audioManager.StringsMixerGroup;
            }
            else if(Type == AudioType.Drone)
            {
                audioSource.outputAudioMixerGroup = gameController.audioManager.DroneMixerGroup;
            }
            else if(Type == AudioType.Brass)
            {
                audioSource.outputAudioMixerGroup = gameController.audioManager.BrassMixerGroup;
            }
        }
    }
}
