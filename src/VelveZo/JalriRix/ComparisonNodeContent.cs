/*
 * Graph node that compares two numeric inputs and offers the bool result on a return port. Both
 * values are converted to double and then narrowed to float before the chosen comparison, which is
 * Equal by default. InitializePorts must run before GetValue, which reads the ports it creates.
 * The node has no next port, and CompareTypeToString gives each comparison's symbol.
 */
using UnityEngine;
using VelveZo.Core.Graphs;

namespace VelveZo.JalriRix
{
    public class ComparisonNodeContent : GraphNode
    {
        private ReturnPort _returnPort;

        private ParameterPort _leftInputPort;
        private ParameterPort _rightInputPort;

        [SerializeField]
        private ComparisonType _comparisonType = ComparisonType.Equal;
        public ComparisonType comparisonType { get { return _comparisonType; } set { _comparisonType = value; } }

        public ComparisonNodeContent () { }
        public ComparisonNodeContent (ComparisonType compareType)
        {
            _comparisonType = compareType;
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
            return "ComparisonNodeContentPainter";
        }

        public override Vector2 nodeSize
        {
            get
            {
                return new Vector2(100, 56);
            }
        }

        public virtual System.Object GetValue(SceneContext context)
        {
            bool result = false;
            float valOne = (float)System.Convert.ToDouble(_leftInputPort.PullValue(context));
            float valTwo = (float)System.Convert.ToDouble(_rightInputPort.PullValue(context));
            // A type with no case leaves the result false.
            switch (_comparisonType)
            {
                case ComparisonType.Equal:
                    // Exact equality, with no tolerance for rounding differences.
                    result = valOne == valTwo;
                    break;
                case ComparisonType.Greater:
                    result = valOne > valTwo;
                    break;
                case ComparisonType.GreaterEqual:
                    result = valOne >= valTwo;
                    break;
                case ComparisonType.Less:
                    result = valOne < valTwo;
                    break;
                case ComparisonType.LessEqual:
                    result = valOne <= valTwo;
                    break;
            }

            return result;
        }

        public static string CompareTypeToString(ComparisonType t)
        {
            string s = string.Empty;

            switch (t)
            {
                case ComparisonType.Equal:
                    s = "=";
                    break;
                case ComparisonType.Greater:
                    s = ">";
                    break;
                case ComparisonType.GreaterEqual:
                    s = ">=";
                    break;
                case ComparisonType.Less:
                    s = "<";
                    break;
                case ComparisonType.LessEqual:
                    s = "<=";
                    break;
            }

            return s;
        }

        public override void InitializePorts()
        {
            _returnPort = new ReturnPort(this, "Return", new Vector2(nodeSize.x + 4, nodeSize.y - 10), typeof(bool));
            // Inputs are declared as float, but any convertible value is accepted; the right input
            // sits at x 104, outside the right edge.
            _leftInputPort = new ParameterPort(this, "LeftInput", new Vector2(-4, 24), typeof(float));
            _rightInputPort = new ParameterPort(this, "RightInput", new Vector2(nodeSize.x + 4, 24), typeof(float));

            RegisterPort(_returnPort);
            RegisterPort(_leftInputPort);
            RegisterPort(_rightInputPort);
        }
    }
}
