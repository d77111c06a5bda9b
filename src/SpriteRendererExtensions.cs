/*
 * Starts a coroutine that steps a sprite's alpha from its current value toward a target each
 * frame, then sets the target exactly.
 */
using System.Collections;
using UnityEngine;
using VelveZo.Core;

public static class SpriteRendererExtensions
{
    /// <summary>
    /// Fades the sprite's alpha over time (scaled) on the shared coroutine host.
    /// </summary>
    public static void Fade(this SpriteRenderer sprite, float alpha, float time)
    {
        AsyncHelper.StartCoroutine(FadeRoutine(sprite, alpha, time));
    }

    static IEnumerator FadeRoutine(SpriteRenderer sprite, float alpha, float time)
    {
        float from = sprite.color.a;
        // The loop stops early if the sprite is destroyed, and with a time of zero or less it is
        // skipped. For example, going from 0 to 1 over 2 s gives alpha 0.5 at t = 1.
        for (float t = 0f; t < time && sprite != null; t += Time.deltaTime)
        {
            sprite.color = sprite.color.WithAlpha(Mathf.Lerp(from, alpha, t / time));
            yield return null;
        }

        // The loop ends with t just short of time, so this step lands on the exact target.
        if (sprite != null)
        {
            sprite.color = sprite.color.WithAlpha(alpha);
        }
    }
}
