using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Volume and play state of the scene's audio sources, kept by source name.
/// </summary>
[Serializable]
public class AudioSourceStates
{
    [Serializable]
    public class AudioSourceState
    {
        public string name;
        public float vol;
        public bool playing;
    }

    [SerializeField]
    private List<AudioSourceState> _states = new List<AudioSourceState>();

    public void GetDataFromAudioSources(AudioSource[] sources)
    {
        _states.Clear();
        foreach (AudioSource source in sources)
        {
            _states.Add(new AudioSourceState { name = source.name, vol = source.volume, playing = source.isPlaying });
        }
    }

    /// <summary>
    /// Null when no source of that name was saved.
    /// </summary>
    public AudioSourceState GetState(string name)
    {
        return _states.Find(s => s.name == name);
    }
}
