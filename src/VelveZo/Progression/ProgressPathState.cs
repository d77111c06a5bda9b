using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Progression
{
    /// <summary>
    /// Serializable object that holds the path that had been taken through some progress nodes
    /// </summary>
    [Serializable]
    public struct ProgressPathState
    {
        /// <summary>
        /// The map is serialized with the path, so a restored state resolves its ids against this
        /// same map asset. The map must be non-null before any constructor runs, because each
        /// constructor reads its entry node.
        /// </summary>
        [SerializeField] ProgressionMap _map;
        [SerializeField] List<int> _nodeIDs;

        /// <summary>
        /// Seeds the path with the entry node so a fresh state starts at the map's beginning.
        /// </summary>
        public ProgressPathState(ProgressionMap map)
        {
            _map = map;
            _nodeIDs = new List<int>();
            if(_map.entryNode != null)
                _nodeIDs.Add(_map.entryNode.id);
            else
                Debug.LogError("No entry node for map: '" + map.name + "'");
        }

        public ProgressPathState(ProgressionMap map, List<int> idPath)
        {
            _map = map;
            // Copies the list so later changes by the caller do not alter this path. An empty or
            // null list starts at the entry node instead.
            _nodeIDs = idPath == null ? new List<int>() : new List<int>(idPath);
            if(_map.entryNode != null && _nodeIDs.Count == 0)
                _nodeIDs.Add(_map.entryNode.id);
        }

        public ProgressPathState(ProgressionMap map, ProgressMapSaveBlob data)
        {
            _map = map;
            _nodeIDs = data.pathTaken == null ? new List<int>() : new List<int>(data.pathTaken);
            if(_map.entryNode != null && _nodeIDs.Count == 0)
                _nodeIDs.Add(_map.entryNode.id);
        }

        public List<int> pathTaken
        {
            get {
                // Returns a copy, so callers cannot edit the stored path through this property.
                return new List<int>(_nodeIDs);
            }
        }

        public bool isValid
        {
            get {
                Init();
                // True when the last recorded id is also the furthest reachable one, so every step
                // follows a real connection. An empty path counts as valid.
                return _map != null && (_nodeIDs.Count == 0 || _nodeIDs[_nodeIDs.Count-1] == furthestValidID);
            }
        }

        public ProgressNode currentNode
        {
            get {
                // Uses the furthest valid id, not the last recorded one, so a broken tail of the
                // path is ignored.
                return _map == null ? null : _map.GetProgressNode(furthestValidID);
            }
        }

        /// <summary>
        /// Walks the path from its start. It stops at the first id missing from the map, or the
        /// first step with no NextStatePort connection to the next id, and returns the last good
        /// id. Example: path [1,4,9] where 1→4 is connected and 4→9 is not gives 4.
        /// </summary>
        public int furthestValidID
        {
            get {
                Init();
                if(_map == null)
                    return -1;
                
                int r = -1;
                for (int i = 0; i < _nodeIDs.Count; i++)
                {
                    ProgressNode node = _map.GetProgressNode(_nodeIDs[i]);
                    if(node == null)
                        return r;
                    r = _nodeIDs[i];
                    if(i == _nodeIDs.Count-1) // if this is the top of the stack
                        return r;

                    bool found = false;
                    for (int p = 0; p < node.portCount; p++)
                    {
                        NextStatePort port = node.GetPort(p) as NextStatePort;
                        if (port != null)
                        {
                            for (int c = 0; c < port.connectionCount; c++)
                            {
                                // Only connections on NextStatePort ports count. Ports of other
                                // types never make a step valid.
                                if (port.GetConnection(c).selfNode.id == _nodeIDs[i + 1])
                                    found = true;
                            }
                        }
                    }

                    // if a valid connection is not found from this progress node
                    if(!found)
                        return r;
                }

                // Reached only for an empty path.
                return -1;
            }
        }

        // ensures that all data is initialized, particularly importantly for the nodeIDs list which could be null due to Unity Serialization
        private void Init()
        {
            if(_nodeIDs == null)
                _nodeIDs = new List<int>();
        }

        /// <summary>
        /// Searches for an NextState connection to point to matching the exit name, and moves the path forward if one is found
        /// Note: If multiple connections are found, only the first one is used.
        /// Exit names are case sensitive
        /// </summary>
        /// <param name="ev">The name of the port to search for.</param>
        /// <returns> True if exit is valid, or false if the exit is invalid</returns>
        public bool FireExitEvent(string ev)
        {
            Init();
            ProgressNode node = currentNode;
            VelveZo.Core.Graphs.GraphNodePort curPort = node.GetPort(ev);
            if(curPort != null)
            {
                // When a port has several connections, its main connection decides where the path
                // goes.
                VelveZo.Core.Graphs.GraphNodePort nextPort = curPort.mainConnection;
                if(nextPort != null)
                {
                    // Ids after a broken step are dropped first, so the new id follows the current
                    // node.
                    while(!isValid)
                        _nodeIDs.RemoveAt(_nodeIDs.Count-1);
                    _nodeIDs.Add(nextPort.selfNode.id);
                    return true;
                }
                else
                    Debug.LogWarning("No connections found for exit port '" + curPort.name + "' of state '" + node.name + "'");
            }
            else
                Debug.LogError("Could not find exit node from progress node '" + node.name + "' with name '" + ev + ".'");
            return false;
        }

        public bool HasPassed(ProgressNode node)
        {
            Init();
            // Any id anywhere in the list counts, including the current node and ids after a
            // broken step.
            return _nodeIDs.Contains(node.id);
        }

        public bool IsAt(ProgressNode node)
        {
            Init();
            // Compares against the furthest valid id, not the last recorded one.
            return furthestValidID == node.id;
        }

        /// <summary>
        /// Removes the most recent events from the progress tree back to the provided node
        /// </summary>
        /// <param name="node"></param>
        public void RollBackTo(ProgressNode node)
        {
            // Pops ids from the top until the target is on top. The first entry is never removed.
            // Example: [1,4,9,12] rolled back to 4 gives [1,4]. A target that is absent leaves
            // [1].
            while(_nodeIDs.Count > 1)
            {
                if(_nodeIDs[_nodeIDs.Count-1] != node.id)
                    _nodeIDs.RemoveAt(_nodeIDs.Count-1);
                else
                    break;
            }

            if(_nodeIDs.Count == 1 && _nodeIDs[0] != node.id)
                Debug.LogWarning("RollBackTo could not find node '" + node.name + "' [" + node.id + "] so progress was rolled back to the beginning! (First node: " + _map.entryProgressNode.name + "[" + _map.entryProgressNode.id + "]) (saved node id: " + _nodeIDs[0] + ")");
            else
                Debug.Log("Rolled back " + node.mapRef.name + " to " + node.name);
        }

        /// <summary>
        /// Attempts set the state of this progress path to the given node. Recursively tries to backtrack from this node to an entry node.
        /// If the node cannot be reached the path is left unchanged.
        /// </summary>
        /// <param name="node"></param>
        /// <returns>True if a valid path state was found</returns>
        public bool TrySetState(ProgressNode node)
        {
            return TrySetStateRecursive(node, null, null);
        }

        /// <summary>
        /// Depth-first search backwards through "In" connections, prepending ids so the finished
        /// list runs from entry to target. nodesPassed stops cycles from looping forever.
        /// </summary>
        private bool TrySetStateRecursive(ProgressNode node, List<int> newState, List<ProgressNode> nodesPassed)
        {
            if(node == null)
                return false;
            if(newState == null)
                newState = new List<int>();
            if(nodesPassed == null)
                nodesPassed = new List<ProgressNode>();

            ProgressNode cur = node;
            if(cur != null && !nodesPassed.Contains(cur))
            {
                newState.Insert(0, cur.id);
                nodesPassed.Add(cur);

                // Reaching the entry node completes the path, and the built list replaces the
                // stored path.
                if(cur == _map.entryProgressNode)
                {
                    _nodeIDs = newState;
                    return true;
                }

                VelveZo.Core.Graphs.GraphNodePort inPort = cur.GetPort("In");
                for (int i = 0; i < inPort.connectionCount; i++)
                {
                    ProgressNode par = inPort.GetConnection(i).selfNode as ProgressNode;
                    bool result = TrySetStateRecursive(par, newState, nodesPassed);
                    if(result)
                        return true;
                }
                
                // Undoes this node's insert so the caller's lists are as before for the next
                // parent tried.
                nodesPassed.Remove(cur);
                newState.RemoveAt(0);
            }

            // Logged for every failed branch, so one call can log several times even when it later
            // succeeds.
            Debug.LogError("ProgressPathState.TrySetState hit a dead end.");
            return false;
        }

        public ProgressMapSaveBlob SaveToBlob()
        {
            ProgressMapSaveBlob b = new ProgressMapSaveBlob(_map.name);
            // Stores a copy of the path, so the blob never shares a list with this state.
            b.pathTaken = pathTaken;
            b.mapName = this._map.name;
            return b;
        }
    }
}
