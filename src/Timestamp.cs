/*
 * Shows a line of text and removes its own GameObject ten seconds after Start; SetText falls back
 * to a child Text when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Self destructing timestamp
/// </summary>
public class Timestamp : MonoBehaviour
{
    public Text textObj;

    private void Start()
    {
        // Invoke looks End up by its string name, so renaming End stops the timer.
        Invoke("End", 10f);
    }

    /// <summary>
    /// Destroy the timestamp
    /// </summary>
    public void End()
    {
        Destroy(gameObject);
    }

    public void SetText(string text)
    {
        if (textObj == null)
        {
            textObj = GetComponentInChildren<Text>();
        }

        if (textObj != null)
        {
            textObj.text = text;
        }
    }
}
