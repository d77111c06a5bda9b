/*
 * Graph node that adds or subtracts two integers pulled from its input ports and offers the result
 * on a return port. InitializePorts must run before GetValue, because it creates the ports that
 * GetValue reads. The operation comes from the serialized field, set by the constructor or the
 * property. The node has no next port, so it only supplies a value, and CompareTypeToString gives
 * the symbol shown for an operation.
 */
using UnityEngine;
using VelveZo.Core.Graphs;

namespace VelveZo.JalriRix
{
    public class ArithmeticNodeContent : GraphNode
    {
        private ReturnPort _returnPort;

        private ParameterPort _leftInputPort;
        private ParameterPort _rightInputPort;

        [SerializeField]
        private ArithmeticType _arithmeticType;
        public ArithmeticType arithmeticType { get { return _arithmeticType; } set { _arithmeticType = value; } }

        public ArithmeticNodeContent () { }
        public ArithmeticNodeContent (ArithmeticType ariType)
        {
            _arithmeticType = ariType;
        }

        public override GraphNodePort next
        {
            get
            {
                return null;
            }
        }

        public override string GetPainterType()
        {
            return "ArithmeticNodeContentPainter";
        }

        public override Vector2 nodeSize
        {
            get
            {
                return new Vector2(120, 100);
            }
        }

        /// <summary>
        /// Pulls both inputs and unboxes them to int, so a null value or a boxed value of another
        /// type, such as a long or float, throws. An operation with no case returns 0.
        /// </summary>
        public virtual System.Object GetValue(SceneContext context)
        {
            int result = 0;
            switch (_arithmeticType)
            {
                case ArithmeticType.Sum:
                    result = (int)(_leftInputPort.PullValue(context)) + (int)(_rightInputPort.PullValue(context));
                    break;
                case ArithmeticType.Difference:
                    // Example: left 7 and right 3 give 4.
                    result = (int)(_leftInputPort.PullValue(context)) - (int)(_rightInputPort.PullValue(context));
                    break;
            }

            return result;
        }

        public static string CompareTypeToString(ArithmeticType t)
        {
            string s = string.Empty;

            switch (t)
            {
                case ArithmeticType.Sum:
                    s = "+";
                    break;
                case ArithmeticType.Difference:
                    s = "--";
                    break;
            }

            return s;
        }

        public override void InitializePorts()
        {
            // The return port sits 4 units right of the 120-wide node at y 90; the right input
            // also sits outside the right edge, at x 124, y 50.
            _returnPort = new ReturnPort(this, "Return", new Vector2(nodeSize.x + 4, nodeSize.y - 10), typeof(int));
            _leftInputPort = new ParameterPort(this, "LeftInput", new Vector2(-4, 50), typeof(int));
            _rightInputPort = new ParameterPort(this, "RightInput", new Vector2(nodeSize.x + 4, 50), typeof(int));

            RegisterPort(_returnPort);
            RegisterPort(_leftInputPort);
            RegisterPort(_rightInputPort);
        }
    }
}
