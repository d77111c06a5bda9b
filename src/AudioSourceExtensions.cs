using System.Collections;
using UnityEngine;
using VelveZo.Core;

/// <summary>
/// Volume and pitch fades that run on the shared coroutine host, so a caller only starts them.
/// </summary>
public static class AudioSourceExtensions
{
    /// <summary>
    /// Fades the volume over time (scaled); the returned coroutine ends with the fade.
    /// </summary>
    public static Coroutine Fade(this AudioSource source, float volume, float time)
    {
        return AsyncHelper.StartCoroutine(FadeRoutine(source, volume, time, false));
    }

    public static void FadePitch(this AudioSource source, float pitch, float time)
    {
        AsyncHelper.StartCoroutine(FadeRoutine(source, pitch, time, true));
    }

    static IEnumerator FadeRoutine(AudioSource source, float to, float time, bool pitch)
    {
        float from = pitch ? source.pitch : source.volume;
        for (float t = 0f; t < time && source != null; t += Time.deltaTime)
        {
            Set(source, Mathf.Lerp(from, to, t / time), pitch);
            yield return null;
        }

        // A source destroyed mid-fade ends it quietly.
        if (source != null)
        {
            Set(source, to, pitch);
        }
    }

    static void Set(AudioSource source, float value, bool pitch)
    {
        if (pitch)
        {
            source.pitch = value;
        }
        else
        {
            source.volume = value;
        }
    }
}
