/*
 * The event list is derived data. Refresh rebuilds it from the draft's endpoints and the
 * additional event names, and keeps any existing event that has the same name so its nextID
 * survives. InitializePorts then registers an "In" port and one NextStatePort per event, and
 * removes exit ports whose event is gone. Setting the draft or director calls Refresh, so ports
 * follow the content. The ProgressMapStateTracker reads useScript, script, draft, director,
 * endNode and pushParentString to decide what to play and when to end the parent map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using VelveZo.Core;
using VelveZo.Core.Graphs;
using VelveZo.JalriRix;
using VelveZo.NightDraft;

namespace VelveZo.Progression
{
    /// <summary>
    /// One step in a progression map. It plays either a JalriRix or a draft through a director,
    /// depending on useScript, and has one exit port per event.
    /// </summary>
    public class ProgressNode : GraphNode
    {
        [SerializeField]
        private NightDraft.NightDraft _drft = null;
            
        /// <summary>
        /// Setting a non-null director also replaces the draft with the director's linked draft.
        /// </summary>
        [SerializeField]
        private NightDraftDirector _dir = null;

        [SerializeField]
        private JalriRix.JalriRix _scr = null;

        /// <summary>
        /// Rebuilt by Refresh; set it through Refresh rather than directly so that ports stay in
        /// step.
        /// </summary>
        [SerializeField]
        private List< ProgressEvent > _evs = new List< ProgressEvent >();
        
        /// <summary>
        /// Event names added by hand; they are merged into _evs on the next Refresh.
        /// </summary>
        [SerializeField]
        private List< string > _addEvs = new List<string>();

        /// <summary>
        /// Set only by SetLive; nothing in this class clears it.
        /// </summary>
        [SerializeField]
        private bool _isLive = false;

        /// <summary>
        /// When a tracker moves onto an end node, it fires pushParentString as an exit on the
        /// parent map.
        /// </summary>
        [SerializeField]
        private bool _endNode = false;

        [SerializeField]
        private string _pushParentString = string.Empty;
        
        /// <summary>
        /// Backs useScript; true plays the script, false plays the draft through the director.
        /// </summary>
        [SerializeField]
        private bool _useNS = false;

        /// <summary>
        /// Not serialized, so it is false again after each load.
        /// </summary>
        private bool _scriptLoaded = false;
        
        public ProgressNode( string nm )
        {
            name = nm;
        }
        
        public ProgressNode()
        {
        }

        public ProgressionMap mapRef{ get{ return graphRef as ProgressionMap; } }
        
        public bool isLive{ get{ return _isLive; } }
        
        /// <summary>
        /// Returns a copy, so changing the list does not change the node.
        /// </summary>
        public List< ProgressEvent > events{ get{ return new List< ProgressEvent>( _evs ); } }
        public List< string > eventNames{ 
			get{ 
				List< string > retVal = new List<string>();
				
				for( int i = 0; i < _evs.Count; i++ ){
					retVal.Add( _evs[i].eventName );
				}
				
				return retVal;
			}
		}

        /// <summary>
        /// Port offsets come from this size: "In" sits at (-16, 0), and exit i sits at (16, -10 +
        /// 10i), so exits 0, 1 and 2 sit at y = -10, 0 and 10.
        /// </summary>
        public override Vector2 nodeSize{ 
            get{ 
                return new Vector2( 32, 32 );
            }
        }

        public string pushParentString{ get{ return _pushParentString; } set{ _pushParentString = value; } }
        
        public bool useScript{ get{ return _useNS; } set{ _useNS = value; } }

        public bool endNode{         
            get{ return _endNode; } 
            set{ _endNode = value; }
        }

        public NightDraft.NightDraft draft
        {
            get{ 
                LoadScripts();
                return _drft; 
            }
            set{ 
                _drft = value;
                
                // The node is renamed only while it still has the default name.
                if( name == "New Node" && _drft != null ){
                    name = _drft.name;
                }

                Refresh();
            }
        }

        public NightDraftDirector director
        {
            get{ 
                LoadScripts();
                return _dir; 
            }
            // A null director leaves the current draft unchanged.
            set{ 
                _dir = value;
                
                if( _dir != null ){
                    _drft = _dir.draftLink;

                    if( name == "New Node" && _drft != null ){
                        name = _drft.name;
                    }
                }
                
                Refresh();
            }
        }
    
        public JalriRix.JalriRix script
        {
            get{ 
                LoadScripts();
                return _scr; 
            }
            // Does not call Refresh, because the script has no part in the event list.
            set{ 
                _scr = value;
            }
        }
        
        /// <summary>
        /// Returns the live list; changes take effect on the next Refresh.
        /// </summary>
        public List<string> additionalEvents{ get{ return _addEvs; } }
        
        private void LoadScripts()
        {
            // Only sets the flag; it loads nothing.
            if( !_scriptLoaded ){
                _scriptLoaded = true;
            }
        }

        public void Refresh()
        {
            // The old list is kept so that events with a matching name keep their nextID. Draft
            // endpoints come first, then additional events, and duplicate names collapse into one.
            // For example, old [A→4, B], endpoints [A, C] and additional [B] give [A→4, C→-1, B].
            List< ProgressEvent > cEvs = _evs;
            _evs = new List< ProgressEvent >();
            
            if( _drft != null ){
                foreach(NightDraftEndpoint end in _drft.endpoints )
                {
                    if( cEvs.Exists(e => e.eventName == end.name) && !_evs.Exists(e => e.eventName == end.name) ){
                        _evs.Add( cEvs.Find(e => e.eventName == end.name) );
                    }else if( !_evs.Exists(e => e.eventName == end.name) ){
                        _evs.Add( new ProgressEvent( end.name ) );
                    }
                }
            }
            
            foreach(string ev in _addEvs ){
                if( cEvs.Exists(e => e.eventName == ev) && !_evs.Exists(e => e.eventName == ev) ){
                    _evs.Add( cEvs.Find(e => e.eventName == ev) );
                }else if( !_evs.Exists(e => e.eventName == ev) ){
                    _evs.Add( new ProgressEvent( ev ) );
                }
            }
            
            InitializePorts();
        }
        

        #region implemented abstract members of GraphNode
        
        public override string GetPainterType ()
        {
            return "NodeContentPainter";
        }
        
        public override void InitializePorts ()
        {
            RegisterPort( new LastStatePort( this, "In", new Vector2( -nodeSize.x / 2, 0 ) ) );
            
            for(int i = 0; i < _evs.Count; i++ )
            {
                RegisterPort( new NextStatePort( this, _evs[i].eventName, new Vector2( nodeSize.x / 2, -10 + 10 * i ) ) );
            }
            
            // Walks backwards so that removing a port does not skip the next index. Only ports of
            // exactly type NextStatePort whose name matches no event are removed.
            for( int i = portCount - 1; i >= 0; i-- )
            {
                if( GetPort( i ).GetType() == typeof( NextStatePort ) && !_evs.Exists(e => e.eventName == GetPort( i ).name) ){
                    RemovePort( GetPort( i ).name );
                }
            }
        }
        
        #endregion

        public void SetLive()
        {
            // Nothing here ever resets this flag.
            _isLive = true;
        }
    }
}
