using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named set of dialogue lines, looked up by line id.
/// </summary>
[CreateAssetMenu(menuName = "VelveZo/Dialogue Package")]
public class DialoguePackage : ScriptableObject
{
    [SerializeField] List<DialogueLine> _lines                      = new List<DialogueLine>();

    public IEnumerable<DialogueLine>    lines                       { get { return _lines; } }

    /// <summary>
    /// Null when no line has the id.
    /// </summary>
    public DialogueLine this[string lineID]
    {
        get { return _lines.Find(l => l.lineID == lineID); }
    }

    public void AddLine(DialogueLine line)
    {
        if (!_lines.Contains(line))
            _lines.Add(line);
    }

    public void RemoveLine(DialogueLine line)
    {
        _lines.Remove(line);
    }

    /// <summary>
    /// A numeric key no line of this package uses yet.
    /// </summary>
    public string GetNewKeyWithoutPrefix()
    {
        int i = _lines.Count;
        while (this[i.ToString()] != null)
            i++;
        return i.ToString();
    }
}
