/*
 * An input port that takes one typed value from a ReturnPort and hands it to its node on request.
 * IsConnectionValidTo admits a link only while the port is empty. It accepts an int source for a
 * float input, an exact or derived type, or any Component for a Component input.
 * GetConnectionColor draws such Component-to-other-Component links in orange, and PullValue
 * resolves them at run time by looking up a component with the wanted type name on the returned
 * object.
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
    public class ParameterPort : GraphNodePort {
        private Type _parameterType;

        public ParameterPort(GraphNode node, string portName, Vector2 offst, Type paramType) : base(node, portName, offst) {
            _parameterType = paramType;
        }

        public Type parameterType {
            get { return _parameterType; }
        }

        public override string icon {
            get {

                // Checks run in order and the first match wins; a parameter type that matches none
                // of them falls back to the base icon.
                if ( typeof(string).IsAssignableFrom(_parameterType) ) {
                    return "input_string.psd";
                }

                if ( typeof(int).IsAssignableFrom(_parameterType) ) {
                    return "input_int.psd";
                }

                if ( typeof(float).IsAssignableFrom(_parameterType) ) {
                    return "input_float.psd";
                }

                if ( typeof(bool).IsAssignableFrom(_parameterType) ) {
                    return "input_bool.psd";
                }

                if ( typeof(UnityEngine.Object).IsAssignableFrom(_parameterType) ) {
                    return "input_object.psd";
                }

                if ( typeof(IList).IsAssignableFrom(_parameterType) ) {
                    return "input_list.psd";
                }

                if ( typeof(Enum).IsAssignableFrom(_parameterType) ) {
                    return "input_enum.psd";
                }

                return base.icon;
            }
        }

        public override Vector2 size
        {
            get { return new Vector2(20, 20); }
        }

        public ReturnPort returnConnection
        {
            get {
                // The cast relies on ReturnPort being the only port kind that IsConnectionValidTo
                // accepts.
                return mainConnection == null ? null : (ReturnPort)mainConnection;
            }
        }

        public override bool IsConnectionValidTo(GraphNodePort port) {
            // connectionCount == 0 limits the input to a single source; a second ReturnPort is
            // refused even if its type fits.
            if ( typeof(ReturnPort).IsAssignableFrom(port.GetType()) && connectionCount == 0 ) {
                // Checked before the general rule because
                // typeof(float).IsAssignableFrom(typeof(int)) is false, so otherwise an int output
                // could not feed a float input.
                if ( ((ReturnPort)port).returnType == typeof(int) && _parameterType == typeof(float) ) {
                    return true;
                }

                if ( typeof(UnityEngine.Object).IsAssignableFrom(_parameterType) ) {
                    if ( _parameterType.IsAssignableFrom(((ReturnPort)port).returnType) ) {
                        return true;
                    }

                    if ( typeof(UnityEngine.Component).IsAssignableFrom(_parameterType) && typeof(UnityEngine.Component).IsAssignableFrom(((ReturnPort)port).returnType) ) {
                        return true;
                    }
                }

                return _parameterType.IsAssignableFrom(((ReturnPort)port).returnType);
            }

            return false;
        }

        public override Color GetConnectionColor(int i) {
            // Orange marks a link whose source type is not itself assignable to this Object-typed
            // input, which is the case that needs a component lookup.
            if ( i < connectionCount && typeof(UnityEngine.Object).IsAssignableFrom(_parameterType) && !_parameterType.IsAssignableFrom(((ReturnPort)GetConnection(i)).returnType) ) {
                return new Color(1, 0.65f, 0);
            }

            return base.GetConnectionColor(i);
        }

        public override Texture GetConnectionIcon(int i) {
            return base.GetConnectionIcon(i);
        }

        /// <summary>
        /// Utility function for getting the connected (return) port's return (Value)
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public object PullValue(SceneContext context) {
            if (returnConnection == null) {
                return null;
            }

            object rawReturn = returnConnection.GetValue(context);

            // When the returned object is not of the wanted Object type, the result becomes
            // GetComponent with the type's short Name on that object; a null return or a
            // non-Object parameter type passes through unchanged.
            if ( rawReturn != null && typeof(UnityEngine.Object).IsAssignableFrom(_parameterType) && !_parameterType.IsAssignableFrom( rawReturn.GetType() ) ) {
                return ((UnityEngine.Component)rawReturn).GetComponent( _parameterType.Name );
            }

            return rawReturn;
        }
    }

}
