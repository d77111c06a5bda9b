using UnityEngine;

/// <summary>
/// A singleton Monobehavior that manages and represents common audio clips in ralrania. There should only ever be one instance of this.
/// </summary>
public class RalraniaCommonAudio : MonoBehaviour
{
    private static RalraniaCommonAudio _instance;
    /// <summary>
    /// Reuses the cached instance, then one found in the scene. Only if neither exists does it
    /// create a new object with no clips assigned.
    /// </summary>
    public static RalraniaCommonAudio Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<RalraniaCommonAudio>();
                if(_instance == null)
                {
                    var editorObject = new GameObject("Ralrania Audio (Auto Generated)");
                    _instance = editorObject.AddComponent<RalraniaCommonAudio>();
                }
            }
            return _instance;
        }
    }

    #region Clip Management
    [Header("General")]
    public AudioClip ChoiceMade;

    [Header("Journal")]
    public AudioClip JournalTransition;
    #endregion

    #region Speech Bubbles
    [Header("Speech Bubbles")]
    /// <summary>
    /// The clip to play when the player has opted to skip text to the end.
    /// </summary>
    public AudioClip SpeechBubbleTap;
    #endregion

    #region Environment Actions
    [Header("Environment Actions")]
    /// <summary>
    /// The sound to play when an environment action is showing its message.
    /// </summary>
    public AudioClip EnvironmentActionShow;
    /// <summary>
    /// The sound to play when an environment action is hiding its message.
    /// </summary>
    public AudioClip EnvironmentActionHide;
    #endregion

    #region Achievements
    [Header("Achievements")]
    /// <summary>
    /// The sound to play when an achievement is unlocked.
    /// </summary>
    public AudioClip AchievementUnlocked;
    #endregion

    private void OnDestroy()
    {
        // Clears the cache only if it points at this object, so the next access searches again.
        if(_instance == this)
        {
            _instance = null;
        }
    }
}
