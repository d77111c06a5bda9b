/*
 * Tracks one progression map: a ProgressPathState holding the path taken and current node, the
 * player for the current draft, and the caller's scene context. Begin plays the current node,
 * either by running its script or by creating a draft player through the factory delegate with
 * OnScriptEnd as the completion callback. OnScriptEnd fires the named exit on the path, tells the
 * parent map's tracker when the new node is an end node, and then plays the new node. A save blob
 * restores the path and a stack of draft-player IDs; that stack is used only by the first Begin
 * that plays a draft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

using VelveZo.Core.Graphs;
using VelveZo.Core.GameInstancing;
using VelveZo.NightDraft;
using VelveZo.JalriRix;
using VelveZo.Save;

namespace VelveZo.Progression
{
    /// <summary>
    /// Save data for one map. mapName is set to the blob key in the constructor.
    /// </summary>
    [Serializable]
    public class ProgressMapSaveBlob : SaveBlob
    {
        [SerializeField]
        public List< int > pathTaken = new List< int >();

        [SerializeField]
        public List< int > ndStack = new List< int >();

        [SerializeField]
        public string mapName = string.Empty;
        
        public ProgressMapSaveBlob( string blobKey ) : base( blobKey ){
            mapName = blobKey;
        }
        
        /// <summary>
        /// Last entry of the path, or -1 when the path is empty. For example, [3, 7, 9] gives 9.
        /// </summary>
        public int curID{ get{ return pathTaken.Count == 0 ? -1 : pathTaken[ pathTaken.Count - 1 ]; } }
    }
    
    public class ProgressMapStateTracker
    {
        
        public ProgressMapStateTracker( ProgressionMap map, ProgressionManager.CreateNightDraftPlayerDelegate createPlayerFunction )
        {
            _map = map;
            _createPlayerFunction = createPlayerFunction;
            _currentState = new ProgressPathState( _map );
        }
        
        /// <summary>
        /// The chained constructor first builds a fresh path, which is then replaced with the
        /// restored one. The stack is copied element by element, so the tracker does not share the
        /// blob's list.
        /// </summary>
        public ProgressMapStateTracker( ProgressionMap map, ProgressMapSaveBlob data, ProgressionManager.CreateNightDraftPlayerDelegate createPlayerFunction ) : this( map, createPlayerFunction )
        {
            _currentState = new ProgressPathState( map, data.pathTaken );
            _recordedNDStack = new List<int>();
            
            for( int i = 0; i < data.ndStack.Count; i++ ){
                _recordedNDStack.Add( data.ndStack[i] );
            }
        }
        
        #region Methods
        
        public void Begin( SceneContext context = null )
        {
            // Checks only whether the parent node is active in its own map, because checkParents
            // is false.
            if( _map.parent != null && !GameInstance.current.progressionManager.IsProgressNodeActive( _map.parent, false ) )
            {
                return;
            }
            
            GraphNode entryNode = _map.entryNode;
            if( entryNode == null ){
                // Only logs a warning; execution continues with the path state.
                Debug.LogWarning( "Attempted to begin an empty ProgressMap: " + _map.name );
            }

            // An invalid path, for example one restored for a changed map, is replaced by a fresh
            // path.
            if( !_currentState.isValid ){
                _currentState = new ProgressPathState( _map );
            }
            
            _currentContext = context;
            
            if( _currentState.currentNode.useScript )
            {
                if( _currentState.currentNode.script != null ){
                    Debug.Log( "RUNNING SCRIPT: " + _currentState.currentNode.script.name );
                    _currentState.currentNode.script.RunWithContext( _currentContext.Overlay( _currentState.currentNode.script.context ) );
                }
                // Runs whether or not the node has a script.
                StaticScriptCommands.ShowEnvironment( null );
            }else
            {
                if( _currentState.currentNode.draft != null || _currentState.currentNode.director != null )
                {
                    // OnScriptEnd is passed as the completion callback, so a finishing player
                    // advances this tracker.
                    _currentDraftPlayer = _createPlayerFunction.Invoke( _currentState.currentNode.draft, _currentState.currentNode.director, OnScriptEnd ); 
                    
                    Debug.Log( "Beginning play at node: " + _currentState.currentNode.name );
                    
                    // Layers the caller context, then the map's context, then the director's local
                    // context, or an empty context when there is no director.
                    CompoundSceneContext fullContext =  _currentContext.Overlay( _map._context )
                                                               .Overlay( _currentState.currentNode.director != null ? _currentState.currentNode.director.localContext : new SceneContext() );
                    Debug.Log( "Resuming from state! " + _recordedNDStack.Count );
                    _currentDraftPlayer.RunFromState( fullContext, _recordedNDStack );
                    // Used once: a later Begin starts the node from its beginning.
                    _recordedNDStack = new List<int>();
                }else{
                    StaticScriptCommands.ShowEnvironment( null );
                }
            }
        }
        
        public void RollBackTo( ProgressNode node )
        {
            // Delegates to the path state; nothing is played again here.
            _currentState.RollBackTo( node );
        }
        
        public void TriggerEnd( string endKey )
        {
            // Public entry to OnScriptEnd, used by ProgressBehaviour and by child trackers when
            // they reach an end node.
            OnScriptEnd( endKey );
        }
        
        private void OnScriptEnd( string endKey )
        {
            Debug.Log( "Ending progress node " + _currentState.currentNode.name + " from exit point " + endKey + "..." );
            // Cleared before the exit fires, so a save taken during this method records no draft
            // stack.
            _currentDraftPlayer = null;
            // currentNode is read again after this call, so every line below it works on the node
            // the exit led to.
            if( _currentState.FireExitEvent( endKey ) )
            {
                if( _currentState.currentNode.endNode )
                {
                    // Advances the parent map, using this node's pushParentString as the parent's
                    // exit key, before the end node itself is played below.
                    GameInstance.current.progressionManager.GetTracker( _map.parent.mapRef ).TriggerEnd( _currentState.currentNode.pushParentString );
                }

                if( _currentState.currentNode.useScript && _currentState.currentNode.script != null ){
                    Debug.Log( "Current (script) node is now: " + _currentState.currentNode.name );
                    _currentState.currentNode.script.RunWithContext( _currentContext.Overlay( _currentState.currentNode.script.context ) );
                }else{
                    Debug.Log( "Current node is now: " + _currentState.currentNode.name );
                    if( _currentState.currentNode.draft != null || _currentState.currentNode.director != null ){
                        _currentDraftPlayer = _createPlayerFunction.Invoke( _currentState.currentNode.draft, _currentState.currentNode.director, OnScriptEnd ); 
                        
                        CompoundSceneContext fullContext =  _currentContext.Overlay( _map._context )
                                                                   .Overlay( _currentState.currentNode.director != null ? _currentState.currentNode.director.localContext : new SceneContext() );
                        // Uses Run rather than RunFromState, so a node reached through an exit
                        // always starts from its beginning.
                        _currentDraftPlayer.Run( fullContext );
                    }
                }
            }else{
                // The path stays where it was and no player is running, because it was cleared
                // above.
                Debug.LogWarning( "End key with name '" + endKey + "' on state '" + _currentState.currentNode.name + "' for progress map '" + _map.name + "' was not found." );
            }
        }
        
        public ProgressMapSaveBlob SaveStateToBlob( bool saveNDStack )
        {
            ProgressMapSaveBlob blob = new ProgressMapSaveBlob( _map.name );
            // Takes the path from the current state, not from the restored blob.
            blob.pathTaken = _currentState.pathTaken;
            blob.mapName = _map.name;
            
            if( saveNDStack ){
                // Without a running draft player, the blob keeps an empty stack.
                if( _currentDraftPlayer != null ){
                    blob.ndStack = new List<int>( _currentDraftPlayer.ndIDStack );
                }
            }
            
            return blob;
        }
        
        public bool TrySetState( ProgressNode node )
        {
            return _currentState.TrySetState( node );
        }
        
        #endregion
        
        #region Internal/Hidden
        
        private ProgressionMap _map;
        private ProgressPathState _currentState;
        private SceneContext _currentContext;
        private NightDraftBasePlayer _currentDraftPlayer;
        private ProgressionManager.CreateNightDraftPlayerDelegate _createPlayerFunction;
        
        /// <summary>
        /// Filled from a save blob and cleared by the first Begin that plays a draft.
        /// </summary>
        private List<int> _recordedNDStack = new List<int>();
        
        public ProgressPathState currentState{ get{ return _currentState; } }
        
        #endregion
    }
    
    public class ProgressEventReceiver : Triggers.MessageReceiver
    {
        /// <summary>
        /// The exit key that ProgressBehaviour fires when this receiver is triggered.
        /// </summary>
        public string exitPoint = string.Empty;
    }
}
