/*
 * Defines a graph node that holds serialized note text, is drawn at a fixed 200 by 60 size and has
 * no next port.
 */
using VelveZo.Core.Graphs;
using UnityEngine;

public class NoteNodeContent : GraphNode
{
    Vector2 _currentNoteSize = new Vector2(200, 60);

    [SerializeField]
    string _noteString = string.Empty;

    public NoteNodeContent () : base ()
    {

    }

    /// <summary>
    /// Returns null, so the node offers no next port.
    /// </summary>
    public override GraphNodePort next { get { return null; } }

    public override Vector2 nodeSize { get { return _currentNoteSize; } }

    public string noteString { get { return _noteString; } set { _noteString = value; } }

    public override string GetPainterType()
    {
        return "NoteNodeContentPainter";
    }
}
