/*
 * Branching graph node: GetNext pulls a bool from the input port and returns either the true or
 * the false next port. InitializePorts must run first, because it creates all four ports,
 * including a Last port on the left edge.
 */
using UnityEngine;
using VelveZo.Core.Graphs;

namespace VelveZo.JalriRix
{
    public class IfNodeContent : GraphNode
    {
        private ParameterPort _inputPort;
        private LastPort _lastPort;
        private NextPort _ifTruePort;
        private NextPort _ifFalsePort;

        public IfNodeContent () : base () { }

        /// <summary>
        /// A null input counts as false; a non-null value that is not a bool throws on the cast.
        /// </summary>
        public bool GetIsTrue (SceneContext context)
        {
            object value = _inputPort.PullValue(context);

            if (value != null)
            {
                return (bool)value;
            }

            return false;
        }

        /// <summary>
        /// The property evaluates with a null scene context; GetNext lets a caller pass one.
        /// </summary>
        public override GraphNodePort next { get { return GetIsTrue(null) ? _ifTruePort : _ifFalsePort; } }

        public GraphNodePort GetNext (SceneContext context = null) { return GetIsTrue (context) ? _ifTruePort : _ifFalsePort; }

        public override string GetPainterType()
        {
            return "IfNodeContentPainter";
        }

        public override Vector2 nodeSize
        {
            get
            {
                return new Vector2(80, 64);
            }
        }

        public override void InitializePorts()
        {
            _inputPort = new ParameterPort(this, "Input", new Vector2(-4, 40), typeof(bool));
            _lastPort = new LastPort(this, "Last", new Vector2(-4, 8));
            _ifTruePort = new NextPort(this, "NextIfTrue", new Vector2(nodeSize.x + 4, 30));
            _ifFalsePort = new NextPort(this, "NextIfFalse", new Vector2(nodeSize.x + 4, 50));

            RegisterPort(_inputPort);
            RegisterPort(_lastPort);
            RegisterPort(_ifTruePort);
            RegisterPort(_ifFalsePort);
        }
    }
}
