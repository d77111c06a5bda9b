using System.Collections;
using UnityEngine;

/// <summary>
/// Alpha fades for a CanvasGroup, for the caller to start as coroutines.
/// </summary>
public static class CanvasGroupExtensions
{
    public static IEnumerator Fade(this CanvasGroup group, float alpha, float time)
    {
        return FadeRoutine(group, alpha, time, false);
    }

    /// <summary>
    /// Fades in real time, so it also runs while the game is paused.
    /// </summary>
    public static IEnumerator FadeUnscaled(this CanvasGroup group, float alpha, float time)
    {
        return FadeRoutine(group, alpha, time, true);
    }

    static IEnumerator FadeRoutine(CanvasGroup group, float alpha, float time, bool unscaled)
    {
        float from = group.alpha;
        for (float t = 0f; t < time && group != null; t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime)
        {
            group.alpha = Mathf.Lerp(from, alpha, t / time);
            yield return null;
        }

        if (group != null)
        {
            group.alpha = alpha;
        }
    }
}
