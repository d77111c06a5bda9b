/*
 * Defines a 260 by 60 graph node that carries an editable entry key and one outgoing Next port.
 */
using VelveZo.Core.Graphs;
using UnityEngine;

public class CustomEntryNodeContent : GraphNode
{
    public string entryKey = string.Empty;

    public CustomEntryNodeContent () : base ()
    {

    }

    public override string GetPainterType()
    {
        return "CustomEntryNodeContentPainter";
    }

    public override Vector2 nodeSize
    {
        get
        {
            return new Vector2(260, 60);
        }
    }

    public override void InitializePorts()
    {
        // The port sits 4 units past the right edge (x 264), 8 down.
        RegisterPort(new NextPort(this, "Next", new Vector2(nodeSize.x + 4, 8)));
    }
}
