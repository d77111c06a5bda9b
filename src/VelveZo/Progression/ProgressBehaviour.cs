/*
 * Scene component that starts a ProgressionMap through the current game instance's progression
 * manager, passing its own SceneContext. Its ProgressEventReceiver inputs each fire a named exit
 * point on the map's current node. While playing, Update calls Begin on the tracker again whenever
 * the current node becomes null. SyncCallingPattern gathers the object slots of every node's
 * script or director into the context.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VelveZo.Core;
using VelveZo.Triggers;
using VelveZo.JalriRix;

using VelveZo.Core.GameInstancing;

namespace VelveZo.Progression
{
    [ExecuteInEditMode]
    public class ProgressBehaviour : EventReceiver
    {
        /// <summary>
        /// Each receiver is bound to one exit point by BindInputs.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private List< ProgressEventReceiver > _inputs = new List< ProgressEventReceiver >();
        
        [SerializeField]
        public SceneContext _context = new SceneContext();

        public ProgressionMap map;
        private ProgressMapStateTracker _mapState = null;

        public ProgressBehaviour ()
        {
        }

        public override List<VelveZoBaseEventReceiver> receivers 
        {
            get{
                // Returns a new list on each call, upcast to the base receiver type.
                return new List<VelveZoBaseEventReceiver>( _inputs.ToArray() );
            }
        }
        
        public List< ProgressEventReceiver > inputList
        {
            get{
                return _inputs;
            }
        }
        
        public void Begin()
        {
            // Does nothing in edit mode. map must be set, because its name is read first. This is
            // the only place that sets _mapState.
            if( Application.isPlaying ){
                Debug.Log( "Starting: " + map.name );
                _mapState = GameInstance.current.progressionManager.GetTracker( map );
                _mapState.Begin( _context );
            }
        }
        
        public override void BindInputs()
        {
            foreach( ProgressEventReceiver receiver in _inputs )
            {
                // The lambda captures each receiver so that it fires that receiver's own exit
                // point.
                receiver.Bind(() => {
                                        TriggerExitPoint( receiver.exitPoint );
                                    } );
            }
        }
        
        public override void CreateInputs()
        {
            foreach( ProgressEventReceiver receiver in _inputs )
            {
                // For example, exit point "Done" names the receiver "Event_Done".
                receiver.name = "Event_" + receiver.exitPoint;
            }
        }

        #region Monobehaviour Methods

        private void Update()
        {
            if( Application.isPlaying && _mapState != null ){
                // Calls Begin again on every frame in which the tracker has no current node.
                if( _mapState.currentState.currentNode == null )
                {
                    _mapState.Begin( _context );
                }
            }
        }
        
        //Fill in the sceneObject dictionary with slots from child scripts.
        public void SyncCallingPattern()
        {
            List<SceneObjectSlot> slots = new List<SceneObjectSlot>();
            
            if( map != null )
            {
                foreach( ProgressNode node in map )
                {
                    // Script nodes add their script's slots and all other nodes add their
                    // director's slots; a node whose chosen source is null adds nothing.
                    if( node.useScript && node.script != null ){
                        slots.AddRange( node.script._objectSlots );
                    }
                    if( !node.useScript && node.director != null ){
                        slots.AddRange( node.director._objectSlots );
                    }
                }
            }
            
            _context.SyncCallingPattern( "ProgressBehaviour - " + name,slots );
        }
        #endregion
        
        public void TriggerExitPoint( string exitPoint )
        {
            // Requires Begin to have run first, because _mapState is null until then.
            _mapState.TriggerEnd( exitPoint );
        }
    }
}
