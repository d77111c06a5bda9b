/*
 * Runs the command of one script-command node as a coroutine, with the script's scene context and
 * its own ScriptThreadMetaData. When the command returns an enumerator, the thread waits for it.
 * Otherwise the return value is stored on the node's return port. The thread then clears isRunning
 * and raises onThreadComplete. While the thread is continuing, parallel triggers from the metadata
 * start the matching parallel node on the owning script. Stop ends the coroutine, while SoftStop
 * only stops further parallel triggers and passes a soft cancel to the metadata.
 */
using System.Collections;
using System.Collections.Generic;

using VelveZo.Core;
using VelveZo.Core.Graphs;
using VelveZo.Progression;

namespace VelveZo.JalriRix
{
    public class ScriptThread
    {
        public delegate void ThreadDelegate( ScriptThread thread );
        
        private JalriRix         _scriptRef;
        private SceneContext        _context;
        private ScriptCommandNodeContent _nodeContentRef;
        private bool           _isRunning, _isContinuing;

        protected ScriptThreadMetaData _metaData;
        
        private UnityEngine.Coroutine _coroutine = null;

        /// <summary>
        /// Subscribes to parallel triggers for the whole life of the thread; _isContinuing decides
        /// whether a trigger has any effect.
        /// </summary>
        public ScriptThread( JalriRix script, ScriptCommandNodeContent nodeContent, SceneContext context ){
            _scriptRef = script;
            _context = context;
            _nodeContentRef = nodeContent;
            _metaData = new ScriptThreadMetaData( this );
            _metaData.onParallelThreadTrigger += OnParallelThreadTrigger;
        }

        public event ThreadDelegate onThreadComplete;
        
        public bool isRunning{ get{ return _isRunning; } }
        public JalriRix scriptRef{ get{ return _scriptRef; } }
        public ScriptCommandNodeContent nodeContentRef{ get{ return _nodeContentRef; } }
        public SceneContext threadContext{ get{ return _context; } }
        
        private void OnParallelThreadTrigger( string parallelID )
        {
            // After Stop or SoftStop, parallel triggers are ignored.
            if( _isContinuing ){
                _scriptRef.RunParallelNode( _nodeContentRef.GetParallelPort( parallelID ), _context );
            }
        }
        
        public void Run()
        {
            // Resumes the metadata before the flags are set and the coroutine starts, so the
            // command sees resumed metadata when it runs.
            _metaData.TriggerResume();
            _isRunning = true;
            _isContinuing = true;
            _coroutine = AsyncHelper.StartCoroutine( RunCoroutine() );
        }
        
        public GraphNodePort GetNext()
        {
            // A "choicePath" value picks a named exit. For example, "B" selects port "Next_B";
            // without a choicePath, the port is "Next".
            if( _metaData.HasMetaData< string >( "choicePath" ) ){
                return nodeContentRef.GetPort( "Next_" + _metaData.GetMetaData< string >( "choicePath" ) );
            }
            return nodeContentRef.GetPort( "Next" );
        }
        
        /// <summary>
        /// Stopping the coroutine before it reaches its end means onThreadComplete is not raised.
        /// </summary>
        public void Stop()
        {
            _isContinuing = false;
            _isRunning = false;
            _metaData.TriggerCancel( false );
            if( _coroutine != null ){
                AsyncHelper.StopCoroutine( _coroutine );
            }
        }
        
        /// <summary>
        /// Leaves the coroutine and isRunning untouched, so the current command still finishes and
        /// onThreadComplete still fires.
        /// </summary>
        public void SoftStop()
        {
            _isContinuing = false;
            _metaData.TriggerCancel( true );
        }
        
        private IEnumerator RunCoroutine()
        {
            object returnVal = null;
            // Calls Execute directly, so only a non-enumerator result reaches the return port.
            returnVal = _nodeContentRef.command.Execute( _context, _metaData );
            if( returnVal != null && returnVal is IEnumerator ){
                UnityEngine.Coroutine cr = AsyncHelper.StartCoroutine( (IEnumerator)returnVal );
                yield return cr;
            }else if( _nodeContentRef.returnPort != null ){
                _nodeContentRef.returnPort.SetStoredValue( returnVal );
            }
            
            _isRunning = false;
            
            if( onThreadComplete != null ){
                onThreadComplete( this );
            }
        }
    }
}
