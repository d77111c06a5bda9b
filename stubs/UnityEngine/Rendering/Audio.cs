// Stand-in for Unity's AudioClip, AudioSource and UnityEngine.Audio mixers: playback position and state are kept in engine time, nothing is heard.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; }
        public int samples => (int)(length * frequency);
        float[] _data;

        // Mono sample data; a clip with none is silent.
        public bool SetData(float[] data, int offsetSamples)
        {
            _data ??= new float[samples];
            Array.Copy(data, 0, _data, offsetSamples, Math.Min(data.Length, _data.Length - offsetSamples));
            return true;
        }
        internal float Sample(int i) => _data != null && i >= 0 && i < _data.Length ? _data[i] : 0f;

        // --- Stand-in only: a silent clip of the given length.
        public static AudioClip Create(string name, float lengthSeconds, int frequency = 44100) =>
            new AudioClip { name = name, length = lengthSeconds, frequency = frequency };
    }

    // Plays in unscaled engine time, as Unity audio ignores timeScale.
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip _clip;
        [SerializeField] AudioMixerGroup _outputAudioMixerGroup;
        [SerializeField] float _volume = 1f, _pitch = 1f, _spatialBlend;
        [SerializeField] bool _loop, _playOnAwake = true, _bypassReverbZones, _ignoreListenerPause;
        bool _playing, _paused, _seeked;
        float _pos, _clock, _oneShotEnd = float.NegativeInfinity;

        public float volume { get => _volume; set => _volume = value; }
        public bool playOnAwake { get => _playOnAwake; set => _playOnAwake = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => _outputAudioMixerGroup; set => _outputAudioMixerGroup = value; }
        public float spatialBlend { get => _spatialBlend; set => _spatialBlend = value; }
        public bool bypassReverbZones { get => _bypassReverbZones; set => _bypassReverbZones = value; }
        public bool ignoreListenerPause { get => _ignoreListenerPause; set => _ignoreListenerPause = value; }

        static float Now => Time.unscaledTime;
        float Rate => Math.Abs(_pitch);

        // A new clip stops the source, as in Unity.
        public AudioClip clip { get { return _clip; } set { if (value != _clip) Stop(); _clip = value; } }
        public float pitch { get { return _pitch; } set { Rebase(); _pitch = value; } }
        public bool loop { get { return _loop; } set { Rebase(); _loop = value; } }

        public bool isPlaying { get { Refresh(); return !_paused && (_playing || Now < _oneShotEnd); } }

        public float time
        {
            get { Refresh(); return _playing && !_paused ? Wrap(_pos + (Now - _clock) * Rate) : _pos; }
            set { _pos = _clip != null ? Mathf.Clamp(value, 0f, _clip.length) : 0f; _clock = Now; _seeked = true; }
        }

        public int timeSamples
        {
            get { return _clip != null ? (int)(time * _clip.frequency) : 0; }
            set { time = _clip != null ? (float)value / _clip.frequency : 0f; }
        }

        // Starts from the last position set (else 0, or where it was paused); a playing source with no new position restarts.
        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (_clip == null) return;
            if (isPlaying && _playing) _pos = _seeked ? time : 0f;
            _playing = true; _paused = _seeked = false; _clock = Now;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            _oneShotEnd = Math.Max(_oneShotEnd, Now + clip.length / Rate);
        }

        // The last samples.Length samples played, scaled by volume; silence when not playing.
        public void GetOutputData(float[] samples, int channel)
        {
            int end = isPlaying && _clip != null ? timeSamples : 0;
            for (int i = 0; i < samples.Length; i++)
                samples[i] = end > 0 ? _clip.Sample(end - samples.Length + i) * _volume : 0f;
        }

        public void Stop() { _playing = _paused = _seeked = false; _pos = 0f; _oneShotEnd = float.NegativeInfinity; }

        public void Pause()
        {
            if (!isPlaying || !_playing) return;
            _pos = time; _paused = true;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _paused = false; _clock = Now;
        }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }

        float Wrap(float p) => _loop && _clip != null && _clip.length > 0f ? p % _clip.length : p;

        // Keeps the current position as the new starting point, before rate or looping change.
        void Rebase() { if (_playing && !_paused) { _pos = time; _clock = Now; } }

        // A source that is not looping stops once the clip's end is reached.
        void Refresh()
        {
            if (_playing && !_paused && !_loop && (_clip == null || _pos + (Now - _clock) * Rate >= _clip.length))
            {
                _playing = false; _pos = 0f;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
        public AudioMixer audioMixer { get; internal set; }
        // --- Stand-in only: the group's path from the master group, e.g. "Master/Music/Drums".
        public string path { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot() { }
        public AudioMixer audioMixer { get; internal set; }
        // The transition time is not modelled: the mixer is on the snapshot at once.
        public void TransitionTo(float timeToReach) { audioMixer.currentSnapshot = this; }
    }

    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> _snapshots = new List<AudioMixerSnapshot>();
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        // --- Stand-in only: a mixer holding the groups at these paths (and their parents).
        public AudioMixer(params string[] groupPaths) { foreach (var p in groupPaths) AddGroup(p); }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Groups whose path contains subPath, parents before children.
        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            _groups.Where(g => g.path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();

        public AudioMixerSnapshot FindSnapshot(string name) => _snapshots.FirstOrDefault(s => s.name == name);
        public bool SetFloat(string name, float value) { _floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _floats.TryGetValue(name, out value);

        // --- Stand-in only.
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public AudioMixerGroup AddGroup(string path)
        {
            var existing = _groups.FirstOrDefault(g => g.path == path);
            if (existing != null) return existing;
            int slash = path.LastIndexOf('/');
            if (slash > 0) AddGroup(path.Substring(0, slash));
            var group = new AudioMixerGroup { name = path.Substring(slash + 1), path = path, audioMixer = this };
            _groups.Add(group);
            return group;
        }

        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var snapshot = new AudioMixerSnapshot { name = name, audioMixer = this };
            _snapshots.Add(snapshot);
            return snapshot;
        }
    }
}
