/*
 * An input port, drawn 14 by 14 with the port_in icon, that accepts links only from NextPort or
 * its subclasses, checked by type assignability.
 */
using UnityEngine;

using System.Reflection;
using VelveZo.Core;
using VelveZo.Core.Graphs;

public class LastPort : GraphNodePort  {
    public LastPort(GraphNode node, string portName, Vector2 offst) : base(node, portName, offst) {

    }

    public override string icon {
        get { return "port_in.psd"; }
    }

    public override Vector2 size {
        get { return new Vector2(14, 14); }
    }

    public override bool IsConnectionValidTo(GraphNodePort port) {
        return typeof(NextPort).IsAssignableFrom(port.GetType());
    }
}
