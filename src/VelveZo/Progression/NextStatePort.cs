/*
 * Output port for one exit event of a progression node, drawn as a 10-by-10 icon, that links to a
 * LastStatePort.
 */
using UnityEngine;

using VelveZo.Core;
using VelveZo.Core.Graphs;

namespace VelveZo.Progression
{
    public class NextStatePort : GraphNodePort
    {
        public NextStatePort (GraphNode node, string portName, Vector2 offst)
        : base( node, portName, offst )
        {
            
        }
        
        #region implemented abstract members of GraphNodePort
        
        public override string icon {
        get {
                return "port_out.psd";
            }
        }
        
        public override Vector2 size {
            get {
                return new Vector2( 10, 10 );
            }
        }
        
        public override bool IsConnectionValidTo (GraphNodePort port)
        {
            // The port must have no connections yet, so each exit event leads to at most one next
            // state.
            return typeof( LastStatePort ).IsAssignableFrom( port.GetType() ) && connectionCount == 0;
        }

        /// <summary>
        /// Empty override, so clicking a connection does nothing on this port.
        /// </summary>
        public override void OnConnectionClick(GraphNodePort port)
        {
        }
        
        #endregion
    }
}
