using System.Collections.Generic;

/// <summary>
/// Finds who speaks a line of a script. Every line of the game is shown in the speech bubbles of
/// the current shot, so each character's speaker plays its lines through the game instance.
/// </summary>
public class SpeakerFinder
{
    /// <summary>
    /// Plays one character's lines; isPlaying holds until the line is read or stopped.
    /// </summary>
    public class Speaker
    {
        private bool        _isPlaying;

        public bool         isPlaying           { get { return _isPlaying; } }

        public void PlayDialog(DialogueLine line, int channel)
        {
            _isPlaying = true;
            RalraniaGameInstance.current.PlayLine(line, () => _isPlaying = false);
        }

        public void StopDialog()
        {
            _isPlaying = false;
            RalraniaShot shot = RalraniaGameInstance.current.shotManager.currentShot;
            if (shot != null)
                shot.HideCurrentBubble();
        }
    }

    private static SpeakerFinder        _main;
    private Dictionary<string, Speaker> _speakers           = new Dictionary<string, Speaker>();

    public static SpeakerFinder main
    {
        get
        {
            if (_main == null)
                _main = new SpeakerFinder();
            return _main;
        }
    }

    public Speaker FindSpeaker(string characterID)
    {
        Speaker speaker;
        if (!_speakers.TryGetValue(characterID, out speaker))
        {
            speaker = new Speaker();
            _speakers.Add(characterID, speaker);
        }
        return speaker;
    }
}
