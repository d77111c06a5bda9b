/*
 * Input port of a progression node, drawn as a 12-by-12 icon, that accepts connections only from
 * NextStatePort or its subclasses.
 */
using UnityEngine;

using VelveZo.Core;
using VelveZo.Core.Graphs;


namespace VelveZo.Progression
{
    public class LastStatePort : GraphNodePort
    {
        public LastStatePort (GraphNode node, string portName, Vector2 offst)
        : base( node, portName, offst )
        {
            
        }

        #region implemented abstract members of GraphNodePort
        
        public override string icon {
            get {
                return "port_in.psd";
            }
        }
        
        public override Vector2 size {
            get {
                return new Vector2( 12, 12 );
            }
        }

        public override bool IsConnectionValidTo (GraphNodePort port)
        {
            // Checks the type of the other port only; it places no limit on how many connections
            // come in.
            return typeof( NextStatePort ).IsAssignableFrom( port.GetType() );
        }

        #endregion
    }
}
