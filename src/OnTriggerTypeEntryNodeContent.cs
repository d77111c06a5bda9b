/*
 * Defines a 200 by 60 graph node that stores an integer entry type, 1 by default, with one
 * outgoing Next port 4 units right of its edge.
 */
using VelveZo.Core.Graphs;
using UnityEngine;

public class OnTriggerTypeEntryNodeContent : GraphNode
{
    public int entryType = 1;

    public OnTriggerTypeEntryNodeContent() : base()
    {

    }

    public override string GetPainterType()
    {
        return "OnTriggerTypeNodeContentPainter";
    }

    public override Vector2 nodeSize
    {
        get
        {
            return new Vector2(200, 60);
        }
    }

    public override void InitializePorts()
    {
        RegisterPort(new NextPort(this, "Next", new Vector2(nodeSize.x + 4, 8)));
    }
}
