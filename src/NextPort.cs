/*
 * The output counterpart of LastPort: a 14-by-14 port with the port_out icon that links only to
 * LastPort or its subclasses.
 */
using UnityEngine;

using System.Reflection;
using VelveZo.Core;
using VelveZo.Core.Graphs;

public class NextPort : GraphNodePort {
    public NextPort(GraphNode node, string portName, Vector2 offst) : base(node, portName, offst) {

    }

    public override string icon {
        get { return "port_out.psd"; }
    }

    public override Vector2 size {
        get { return new Vector2(14, 14); }
    }

    public override bool IsConnectionValidTo(GraphNodePort port) {
        return typeof(LastPort).IsAssignableFrom(port.GetType());
    }

    /// <summary>
    /// Overridden with an empty body, so clicking one of this port's connections runs no code.
    /// </summary>
    public override void OnConnectionClick(GraphNodePort port) {
    }
}
