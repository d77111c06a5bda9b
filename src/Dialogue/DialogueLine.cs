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
    [NonSerialized] SystemLanguage
                                _language               = SystemLanguage.English;

    public DialogueLine(string lineID, string text)
    {
        _lineID     = lineID;
        this.text   = text;
    }

    public string               lineID                  { get { return _lineID; } set { _lineID = value; } }
    public bool                 isLoaded                { get { return _isLoaded; } }
    public SystemLanguage       language                { get { return _language; } }

    /// <summary>
    /// Readies the line for playing in the given language. The package asset holds the text, so
    /// nothing is waited for whether or not sync is asked.
    /// </summary>
    public void Load(SystemLanguage lang, bool sync)
    {
        _language   = lang;
        _isLoaded   = true;
    }
}
