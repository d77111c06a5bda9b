/*
 * Graph node that combines boolean inputs with And, Or, Xor or Not and offers the result on a bool
 * return port. The operation set when InitializePorts runs decides the ports: Not gets only a left
 * input, and the other operations also get a right one. GetValue reads the ports that
 * InitializePorts creates, so InitializePorts must be called first. The node has no next port.
 */
using UnityEngine;
using VelveZo.Core.Graphs;

namespace VelveZo.JalriRix
{
    public class BooleanOpNodeContent : GraphNode
    {
        private ReturnPort _returnPort;

        private ParameterPort _leftInputPort;
        private ParameterPort _rightInputPort;

        [SerializeField]
        private BooleanOperationType _operationType;
        public BooleanOperationType operationType { get { return _operationType; } set { _operationType = value; } }

        public BooleanOpNodeContent () { }
        public BooleanOpNodeContent (BooleanOperationType opType)
        {
            _operationType = opType;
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
            return "BooleanOpNodeContentPainter";
        }

        public override Vector2 nodeSize
        {
            get
            {
                return new Vector2(74, 56);
            }
        }

        /// <summary>
        /// With &amp;&amp; and ||, the right port is pulled only when needed: And skips it when
        /// left is false, and Or skips it when left is true. Each pulled value is unboxed to bool,
        /// so a null or non-bool value throws.
        /// </summary>
        public virtual System.Object GetValue(SceneContext context)
        {
            bool result = false;
            switch (_operationType)
            {
                case BooleanOperationType.And:
                    result = (bool)_leftInputPort.PullValue(context) && (bool)_rightInputPort.PullValue(context);
                    break;
                case BooleanOperationType.Or:
                    result = (bool)_leftInputPort.PullValue(context) || (bool)_rightInputPort.PullValue(context);
                    break;
                case BooleanOperationType.Xor:
                    result = (bool)_leftInputPort.PullValue(context) ^ (bool)_rightInputPort.PullValue(context);
                    break;
                case BooleanOperationType.Not:
                    // Not reads only the left input; for example, left true gives false.
                    result = !(bool)_leftInputPort.PullValue(context);
                    break;
            }

            return result;
        }

        public static string CompareTypeToString(BooleanOperationType t)
        {
            string s = string.Empty;

            switch (t)
            {
                case BooleanOperationType.And:
                    s = "AND";
                    break;
                case BooleanOperationType.Or:
                    s = "OR";
                    break;
                case BooleanOperationType.Xor:
                    s = "XOR";
                    break;
                case BooleanOperationType.Not:
                    s = "NOT";
                    break;
            }

            return s;
        }

        public override void InitializePorts()
        {
            _returnPort = new ReturnPort(this, "Return", new Vector2(nodeSize.x + 4, nodeSize.y - 20), typeof(bool));
            _leftInputPort = new ParameterPort(this, "LeftInput", new Vector2(-4, 20), typeof(bool));

            RegisterPort(_returnPort);
            RegisterPort(_leftInputPort);

            // The ports are fixed by the type at this moment, so changing from Not to a two-input
            // operation needs InitializePorts to run again before GetValue.
            if (operationType != BooleanOperationType.Not)
            {
                _rightInputPort = new ParameterPort(this, "RightInput", new Vector2(-4, 46), typeof(bool));
                RegisterPort(_rightInputPort);
            }
        }
    }
}
