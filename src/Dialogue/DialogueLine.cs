using System;
using UnityEngine;

/// <summary>
/// One spoken line of a dialogue package: who says it (a character database id) and the text.
/// </summary>
[Serializable]
public class DialogueLine
{
    [SerializeField] string     _lineID                 = string.Empty;
    public string               character               = string.Empty;
    public string               text                    = string.Empty;

    [NonSerialized] bool        _isLoaded;

    public DialogueLine(string lineID, string text)
    {
        _lineID     = lineID;
        this.text   = text;
    }

    public string               lineID                  { get { return _lineID; } set { _lineID = value; } }
    public bool                 isLoaded                { get { return _isLoaded; } }

    /// <summary>
    /// Readies the line for playing. The package asset holds its text, so nothing is fetched or
    /// waited for, whatever the language or sync asked.
    /// </summary>
    public void Load(SystemLanguage lang, bool sync)
    {
        _isLoaded   = true;
    }
}
