/*
 * Defines an 80 by 40 graph node with a single outgoing Next port and no input ports.
 */
using VelveZo.Core.Graphs;
using UnityEngine;
using UnityEngine.Scripting;

/// <summary>
/// Preserve stops Unity's managed code stripping from removing this class.
/// </summary>
[Preserve]
public class EntryNodeContent : GraphNode
{
    public EntryNodeContent () : base ()
    {

    }

    public override string GetPainterType()
    {
        return "EntryNodeContentPainter";
    }

    public override Vector2 nodeSize
    {
        get
        {
            return new Vector2(80, 40);
        }
    }

    public override void InitializePorts()
    {
        RegisterPort(new NextPort(this, "Next", new Vector2 (nodeSize.x + 4, 8)));
    }
}
