using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen colour card over everything else. FadeToBlack covers the picture and
/// FadeToPicture uncovers it; both start at once and return the coroutine that ends with the fade.
/// </summary>
public class ColorCard : MonoBehaviour
{
    private const float DEFAULT_DURATION = 1f;

    private static ColorCard _main;

    [SerializeField]
    private Image _image;

    private int _fadeCount;

    private static ColorCard main
    {
        get
        {
            if (_main == null)
            {
                GameObject card = new GameObject("ColorCard");
                DontDestroyOnLoad(card);
                card.AddComponent<Canvas>().sortingOrder = short.MaxValue;
                _main = card.AddComponent<ColorCard>();
                _main._image = card.AddComponent<Image>();
                _main._image.color = new Color(0f, 0f, 0f, 0f);
                _main._image.raycastTarget = false;
            }
            return _main;
        }
    }

    public static Coroutine FadeToBlack(float duration = DEFAULT_DURATION)
    {
        return main.StartCoroutine(main.Fade(1f, duration, 0f));
    }

    public static Coroutine FadeToPicture(float duration = DEFAULT_DURATION, float delay = 0f)
    {
        return main.StartCoroutine(main.Fade(0f, duration, delay));
    }

    /// <summary>
    /// Runs on unscaled time, so it also fades while the game is paused. The latest fade wins: an
    /// earlier one still running stops where it is.
    /// </summary>
    private IEnumerator Fade(float targetAlpha, float duration, float delay)
    {
        int fade = ++_fadeCount;
        if (delay > 0f)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        Color color = _image.color;
        float startAlpha = color.a;
        for (float t = 0f; t < duration && fade == _fadeCount; t += Time.unscaledDeltaTime)
        {
            color.a = Mathf.Lerp(startAlpha, targetAlpha, t / duration);
            _image.color = color;
            yield return null;
        }

        if (fade == _fadeCount)
        {
            color.a = targetAlpha;
            _image.color = color;
        }
    }
}
