/*
 * Loads the GameAudio mixer from Resources, looks up its effects, scene-effects and music groups
 * plus four music sub-groups by path, and exposes them read-only so callers can route audio
 * sources. Three boolean properties mute or restore a category by writing an exposed mixer
 * parameter. Their getters return the last value set through them and report false until first
 * set, whatever the mixer actually holds.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager
{
    private const string EFFECTS_MIXER_GROUP = "Master/Effects";
    private const string MUSIC_MIXER_GROUP = "Master/Music";

    /// <summary>
    /// -80 dB is the bottom of an AudioMixer volume's range and is effectively silence, while 0 dB
    /// leaves the group at unity gain.
    /// </summary>
    private const float DISABLED_ATTENUATION = -80f;
    private const float ENABLED_ATTENUATION = 0f;

    private bool _effectsEnabled;
    private bool _sceneEffectsEnabled;
    private bool _musicEnabled;

    private AudioMixer _mixer;
    private AudioMixerGroup _effectsAudioMixerGroup;
    private AudioMixerGroup _sceneEffectsAudioMixerGroup;
    private AudioMixerGroup _musicAudioMixerGroup;
    private AudioMixerGroup _drumsAudioMixerGroup;
    private AudioMixerGroup _stringsAudioMixerGroup;
    private AudioMixerGroup _droneAudioMixerGroup;
    private AudioMixerGroup _brassAudioMixerGroup;
    
    public AudioManager()
    {
        // The as-cast yields null if the resource is missing or is not an AudioMixer, and each
        // group lookup below would then throw.
        _mixer = Resources.Load("GameAudio") as AudioMixer;
        // FindMatchingGroups returns an array of groups matching the sub-path; taking element 0
        // requires at least one match, or an IndexOutOfRangeException is thrown.
        _effectsAudioMixerGroup = _mixer.FindMatchingGroups(EFFECTS_MIXER_GROUP)[0];
        _sceneEffectsAudioMixerGroup = _mixer.FindMatchingGroups("Master/Effects/SceneEffects")[0];
        _musicAudioMixerGroup = _mixer.FindMatchingGroups(MUSIC_MIXER_GROUP)[0];
        _drumsAudioMixerGroup = _mixer.FindMatchingGroups("Master/Music/Drums")[0];
        _stringsAudioMixerGroup = _mixer.FindMatchingGroups("Master/Music/Flute and Strings")[0];
        _droneAudioMixerGroup = _mixer.FindMatchingGroups("Master/Music/Drone")[0];
        _brassAudioMixerGroup = _mixer.FindMatchingGroups("Master/Music/Brass and Bass")[0];
    }

    public AudioMixer Mixer
    {
        get { return _mixer; }
    }

    public AudioMixerGroup EffectsMixerGroup
    {
        get { return _effectsAudioMixerGroup; }
    }

    public AudioMixerGroup SceneEffectsMixerGroup
    {
        get { return _sceneEffectsAudioMixerGroup; }
    }
    
    public AudioMixerGroup MusicMixerGroup
    {
        get { return _musicAudioMixerGroup; }
    }

    public AudioMixerGroup DrumsMixerGroup
    {
        get { return _drumsAudioMixerGroup; }
    }

    public AudioMixerGroup StringsMixerGroup
    {
        get { return _stringsAudioMixerGroup; }
    }

    public AudioMixerGroup DroneMixerGroup
    {
        get { return _droneAudioMixerGroup; }
    }

    public AudioMixerGroup BrassMixerGroup
    {
        get { return _brassAudioMixerGroup; }
    }

    /// <summary>
    /// The setter writes the EffectsVolume parameter, which must be exposed in the mixer asset;
    /// otherwise SetFloat returns false and the volume is left unchanged.
    /// </summary>
    public bool EffectsEnabled
    {
        get { return _effectsEnabled; }
        set
        {
            _effectsEnabled = value;
            if (_effectsEnabled)
            {
                _mixer.SetFloat("EffectsVolume", ENABLED_ATTENUATION);
            }
            else
            {
                _mixer.SetFloat("EffectsVolume", DISABLED_ATTENUATION);
            }
        }
    }

    /// <summary>
    /// Same pattern as EffectsEnabled, applied to the SceneEffectsVolume parameter.
    /// </summary>
    public bool SceneEffectsEnabled
    {
        get { return _sceneEffectsEnabled; }
        set
        {
            _sceneEffectsEnabled = value;
            if (_sceneEffectsEnabled)
            {
                _mixer.SetFloat("SceneEffectsVolume", ENABLED_ATTENUATION);
            }
            else
            {
                _mixer.SetFloat("SceneEffectsVolume", DISABLED_ATTENUATION);
            }
        }
    }

    /// <summary>
    /// Same pattern again, applied to the MusicVolume parameter.
    /// </summary>
    public bool MusicEnabled
    {
        get { return _musicEnabled; }
        set
        {
            _musicEnabled = value;
            if (_musicEnabled)
            {
                _mixer.SetFloat("MusicVolume", ENABLED_ATTENUATION);
            }
            else
            {
                _mixer.SetFloat("MusicVolume", DISABLED_ATTENUATION);
            }
        }
    }
}
