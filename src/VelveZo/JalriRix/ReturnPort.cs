/*
 * An output port that computes a value from its own node and hands it to connected ParameterPorts.
 * Its connection rules mirror ParameterPort's: int may feed float, exact or base types match, and
 * any Component may feed a Component input, with mismatched Object links drawn in orange. GetValue
 * picks the evaluation by the node's kind and keeps the result in a field that SetStoredValue can
 * also fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Reflection;
using System.Collections;
using VelveZo.Core;
using VelveZo.Core.Graphs;

namespace VelveZo.JalriRix
{
    public class ReturnPort : GraphNodePort {
        private Type _returnType;
        private object _storedReturnValue;
        /// <summary>
        /// GetValue re-evaluates on every call while this is false, and it starts false.
        /// </summary>
        private bool _store = false;

        public ReturnPort(GraphNode node, string portName, Vector2 offst, Type retType) : base(node, portName, offst) {
            _returnType = retType;
            // DBNull.Value marks that nothing is stored, so null can still be a stored result.
            _storedReturnValue = System.DBNull.Value;
        }

        /// <summary>
        /// The type of value that the port returns. The port can connect to any ParameterPort with the exact or a base type.
        /// </summary>
        public Type returnType {
            get { return _returnType; }
        }

        public override Vector2 size {
            get { return new Vector2(20, 20); }
        }

        public override string icon
        {
            get {
                // The first match wins, so the order matters; a type that matches none of these
                // uses the base icon.
                if ( typeof(string).IsAssignableFrom(_returnType) ) {
                    return "output_string.psd";
                }

                if ( typeof(int).IsAssignableFrom(_returnType) ) {
                    return "output_int.psd";
                }

                if ( typeof(float).IsAssignableFrom(_returnType) ) {
                    return "output_float.psd";
                }

                if ( typeof(bool).IsAssignableFrom(_returnType) ) {
                    return "output_bool.psd";
                }

                if ( typeof(UnityEngine.Object).IsAssignableFrom(_returnType) ) {
                    return "output_object.psd";
                }

                if ( typeof(IList).IsAssignableFrom(_returnType) ) {
                    return "output_list.psd";
                }

                if ( typeof(Enum).IsAssignableFrom(_returnType) ) {
                    return "output_enum.psd";
                }

                return base.icon;
            }
        }

        public override bool IsConnectionValidTo(GraphNodePort port) {
            // Unlike ParameterPort, this side sets no limit on its own connection count.
            if ( typeof(ParameterPort).IsAssignableFrom(port.GetType()) ) {
                if ( ((ParameterPort)port).parameterType == typeof(float) && _returnType == typeof(int) ) {
                    return true;
                }

                if ( typeof(UnityEngine.Object).IsAssignableFrom(_returnType) ) {
                    if ( ((ParameterPort)port).parameterType.IsAssignableFrom(_returnType) ) {
                        return true;
                    }

                    if ( typeof(UnityEngine.Component).IsAssignableFrom(_returnType) && typeof(UnityEngine.Component).IsAssignableFrom(((ParameterPort)port).parameterType) ) {
                        return true;
                    }
                }

                return ((ParameterPort)port).parameterType.IsAssignableFrom(_returnType);
            }

            return false;
        }

        public override Color GetConnectionColor(int i) {
            // The cast relies on ParameterPort being the only kind that IsConnectionValidTo
            // accepts.
            if ( i < connectionCount && typeof(UnityEngine.Object).IsAssignableFrom(_returnType) && !((ParameterPort)GetConnection(i)).parameterType.IsAssignableFrom(_returnType) ) {
                return new Color(1f, 0.65f, 0);
            }

            return base.GetConnectionColor(i);
        }

        public override Texture GetConnectionIcon(int i) {
            return base.GetConnectionIcon(i);
        }

        public object GetValue(SceneContext context) {
            // The node is evaluated when nothing is stored yet or storing is off; otherwise the
            // kept value is returned as it is.
            if ( _storedReturnValue == System.DBNull.Value || _store == false ) {
                ScriptCommandNodeContent n = selfNode as ScriptCommandNodeContent;

                if ( n != null ) {
                    // Script command nodes also receive a new ScriptThreadMetaData built with
                    // null.
                    _storedReturnValue = n.GetValue(context, new ScriptThreadMetaData(null));
                } else if ( selfNode is ArithmeticNodeContent ) {
                    _storedReturnValue = ((ArithmeticNodeContent)selfNode).GetValue(context);
                } else if ( selfNode is ComparisonNodeContent ) {
                    _storedReturnValue = ((ComparisonNodeContent)selfNode).GetValue(context);
                } else if ( selfNode is BooleanOpNodeContent ) {
                    _storedReturnValue = ((BooleanOpNodeContent)selfNode).GetValue(context);
                }
            }

            // If the node is none of the four kinds above, the field keeps its old value, so the
            // result is DBNull.Value or whatever SetStoredValue put there.
            return _storedReturnValue;
        }

        /// <summary>
        /// Fills the field that GetValue reads; while storing is off, this value is returned only
        /// when the node is none of the four evaluable kinds.
        /// </summary>
        public void SetStoredValue(object val) {
            _storedReturnValue = val;
        }
    }
}
