/*
 * Wraps one public static method of StaticScriptCommands, looked up by name through reflection,
 * and calls it with arguments built from one Parameter object per method parameter. Each call
 * fills arguments from connected parameter ports, the scene context, or the values stored on the
 * Parameter objects, in that order of precedence. Unity serialization keeps only the method name
 * and one JSON string per parameter. After loading, the method is looked up again, the Parameter
 * objects are rebuilt from it, and the saved values are loaded back by parameter name.
 * ExecuteOverTime lets a caller wait on commands whose method returns an IEnumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using VelveZo;
using VelveZo.Core;

namespace VelveZo.JalriRix
{
    [Serializable]
    public class ScriptCommand : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Name of the wrapped method; OnAfterDeserialize looks the method up again by this name.
        /// </summary>
        [SerializeField]
        private string _cmdNm = string.Empty;
        /// <summary>
        /// Not serialized; rebuilt from _cmdNm after each deserialization.
        /// </summary>
        private MethodInfo _methodInfo;
        private ParameterInfo[] _paramInfo;

        /// <summary>
        /// One JSON string per parameter, written in index order by OnBeforeSerialize and matched
        /// back by its "nm" value.
        /// </summary>
        [SerializeField]
        private List<string> _serPrms = new List<string>();
        /// <summary>
        /// Keyed by method parameter name and rebuilt by UpdateParameters. Entries are inserted in
        /// the method's parameter order, and the index-based GetParameter depends on that order.
        /// </summary>
        private Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();

        /// <summary>
        /// Only stored and exposed through waitForCompletion; nothing in this class reads it.
        /// </summary>
        [SerializeField]
        private bool _wait = true;

        /// <summary>
        /// The name must match exactly one public method of StaticScriptCommands, because the
        /// result of GetMethod is used without a null check.
        /// </summary>
        public ScriptCommand( string name )
        {
            
            _methodInfo = typeof( StaticScriptCommands ).GetMethod( name );
            _paramInfo = _methodInfo.GetParameters();
            
            UpdateParameters();
        }
        
        /// <summary>
        /// When no method is resolved, the placeholder is what OnBeforeSerialize writes into
        /// _cmdNm.
        /// </summary>
        public string methodName{ get{ return _methodInfo == null ? "[no method]" : _methodInfo.Name; } }
        public int parameterCount{ get{ return _paramInfo == null ? 0 : _paramInfo.Length; } }
        public Type returnType{ get{ return _methodInfo == null ? null : _methodInfo.ReturnType; } }
        public bool waitForCompletion{ get{ return _wait; } set{ _wait = value; } }
        
        /// <summary>
        /// Copies the dictionary values into a new list on each call and indexes it, so an index
        /// out of range throws. Execute passes arguments by position, so index i has to match
        /// method parameter i.
        /// </summary>
        public Parameter GetParameter( int i )
        {
            List<Parameter> l = new List<Parameter>();
            l.AddRange( _parameters.Values );
            return l[i];
        }
        
        /// <summary>
        /// Returns null for an unknown name instead of throwing. UpdateParameters and
        /// OnAfterDeserialize rely on this to skip names that no longer exist.
        /// </summary>
        public Parameter GetParameter( string name )
        {
            if( _parameters.ContainsKey( name ) ){
                return _parameters[ name ];
            }
            return null;
        }
        
        /// <summary>
        /// Execute runs synchronously. If its result is an enumerator, that enumerator is started
        /// as its own coroutine and this one yields on it, so a caller waiting here resumes only
        /// when the command's coroutine finishes. Any other return value is discarded.
        /// </summary>
        public IEnumerator ExecuteOverTime( SceneContext context, ScriptThreadMetaData meta )
        {
            object returnVal = Execute( context, meta );
            if( returnVal != null && typeof( IEnumerator ).IsAssignableFrom( returnVal.GetType() ) ){
                Coroutine cr = AsyncHelper.StartCoroutine( (IEnumerator)returnVal );
                yield return cr;
            }
        }
        
        /// <summary>
        /// Runs in two passes. Every MetaDataParameter receives the thread metadata first, and then
        /// the argument array is built and passed to the reflected call.
        /// </summary>
        public object Execute( SceneContext context, ScriptThreadMetaData meta )
        {
            object[] parameterValues = new object[ _parameters.Count ];
            
            for (int i = 0; i < parameterCount; i++) {
                Parameter p = GetParameter( i );
                if( p != null && typeof( MetaDataParameter ).IsAssignableFrom( p.GetType() ) ){
                    ( (MetaDataParameter)p ).metaData = meta;
                }
            }
            
            for( int i = 0; i < parameterValues.Length; i++ ){
                Parameter p = GetParameter( i );
                //Get parameters from ports, if available.
                if( meta != null && meta.threadRef != null ){
                    // Looks up a port that carries the parameter's name on the node that owns the
                    // running thread. A connected port overrides every other source.
                    ParameterPort portParam = meta.threadRef.nodeContentRef.GetParameterPort( p.name );
                    if( portParam != null && portParam.connectionCount > 0 ){
                        object val = portParam.PullValue( context );
                        if( val == null ){
                            parameterValues[ i ] = null;
                        }else{
                            parameterValues[ i ] = val;
                        }
                        // Skips the context and stored-value branches for this argument.
                        continue;
                    }
                }
                //If this parameter is to be provided from the use calling context...
                if( context != null && p.useInput ){
                    SceneContextObject obj = context.GetContextFor( p.inputTag );
                    if( obj != null ){
                        if( obj.obj != null ){
                            parameterValues[i] = obj.obj;
                        }else{
                            parameterValues[i] = null; //This could be an actual value of null, or it could be an error...
                        }
                    }else{
                        parameterValues[i] = null; //Also could be an error or actual null value.
                    }
                }else if( p.value == null || ( typeof( UnityEngine.Object ).IsAssignableFrom( p.value.GetType() ) && (UnityEngine.Object)p.value == null ) ){
                    parameterValues[i] = null;
                }else{
                    parameterValues[i] = p.value;
                }
            }
            
            return Execute( parameterValues );
        }
        
        #region Internal/Hidden
        
        /// <summary>
        /// The target is null because the method is static. If the array length differs from the
        /// method's parameter count, Invoke throws.
        /// </summary>
        private object Execute( object[] parameters )
        {
            return _methodInfo.Invoke( null, parameters );
        }
        
        /// <summary>
        /// Replaces the dictionary and drops any values it held, which is why OnAfterDeserialize
        /// loads saved values only after this call. A ParameterClassTypeAttribute is matched to a
        /// parameter by paramName, and Find passes null when none matches. Display-name attributes
        /// that name no parameter are ignored.
        /// </summary>
        private void UpdateParameters()
        {
            _parameters = new Dictionary<string, Parameter>();
            List<ParameterClassTypeAttribute> classAttributes = GetAttributes<ParameterClassTypeAttribute>();
            foreach( ParameterInfo info in _paramInfo )
            {
                ParameterClassTypeAttribute att = classAttributes.Find( delegate(ParameterClassTypeAttribute att1) {
                    return att1.paramName == info.Name;
                } );
                Parameter param = Parameter.CreateParameterFromParameterInfo( info, att );
                _parameters.Add( info.Name, param );
            }
            
            List<ParamDisplayNameAttribute> niceNameAtts = GetAttributes<ParamDisplayNameAttribute>();
            foreach (ParamDisplayNameAttribute att in niceNameAtts) {
                Parameter param = GetParameter( att.paramName );
                if( param != null ){
                    param.displayName = att.niceName;
                }
            }
        }
        
        public List<T> GetAttributes<T>() where T : Attribute
        {
            // Returns an empty list when no method is resolved. Inherited attributes are included.
            Attribute[] atts = _methodInfo == null ? new Attribute[]{} : (Attribute[])_methodInfo.GetCustomAttributes (typeof( T ), true);
            
            List<T> retVal = new List<T>();
            
            foreach( Attribute att in atts ){
                retVal.Add( (T)att);
            }
            
            return retVal;
        }
        
        /// <summary>
        /// Same lookup as the instance version but on any method; info must not be null.
        /// </summary>
        public static List<T> GetAttributes<T>( MethodInfo info ) where T : Attribute
        {
            Attribute[] atts = (Attribute[])info.GetCustomAttributes ( typeof( T ), true);
            
            List<T> retVal = new List<T>();
            
            foreach( Attribute att in atts ){
                retVal.Add( (T)att);
            }
            
            return retVal;
        }
        
        /// <summary>
        /// Returns the first attribute of type T, or null when there is none.
        /// </summary>
        public T GetAttribute<T>() where T : Attribute
        {
            List<T> atts = GetAttributes<T>();
            if( atts.Count > 0 ){
                return atts[0];
            }
            return null;
        }
        
        public void OnBeforeSerialize()
        {
            // Method name first; OnAfterDeserialize resolves the method from it before reading any
            // parameter data.
            _cmdNm = methodName;
            _serPrms.Clear();
            for( int i = 0; i < parameterCount; i++ ){
                _serPrms.Add( GetParameter( i ).ToData().ToJSON() );
            }
        }
        
        public void OnAfterDeserialize()
        {
            // A missing method is logged, and the empty parameter array below leaves the command
            // with no parameters, so every saved value is dropped.
            _methodInfo = typeof( StaticScriptCommands ).GetMethod( _cmdNm );
            if( _methodInfo == null ){
                Debug.LogError( "Method not found for '" + _cmdNm + "'!" );
            }
            _paramInfo = _methodInfo == null ? new ParameterInfo[]{} : _methodInfo.GetParameters();
            
            UpdateParameters();
            
            // Each saved entry is applied to the parameter with the same name. Entries whose
            // parameter was renamed or removed are skipped.
            foreach( string sPrm in _serPrms ){
                DataHelper data = new DataHelper( sPrm );
                string nm = data.GetValue<string>( "nm" , null );
                if( GetParameter( nm ) != null ){
                    GetParameter( nm ).LoadFromData( data );     
                }
            }
        }
        
        #endregion
    }
}
