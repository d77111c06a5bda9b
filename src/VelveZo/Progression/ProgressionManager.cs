using System.Collections.Generic;
using UnityEngine;
using VelveZo.Core;
using System;
using VelveZo.Save;
using VelveZo.NightDraft;

namespace VelveZo.Progression
{
    /// <summary>
    /// Manages the progress state of all the ProgressionMaps defined. Handles the progress save blob read/writes as well
    /// </summary>
    public class ProgressionManager
    {
        private CreateNightDraftPlayerDelegate _createDraftPlayer;
        /// <summary>
        /// Keyed by map name, so two maps with the same name share one tracker.
        /// </summary>
        Dictionary<string, ProgressMapStateTracker> _stateTree = new Dictionary<string, ProgressMapStateTracker>();
        /// <summary>
        /// Save blobs not yet claimed by a tracker. Each one moves into a tracker the first time
        /// its map is requested.
        /// </summary>
        Dictionary<string, ProgressMapSaveBlob> _loadedData = new Dictionary<string, ProgressMapSaveBlob>();
        [SerializeField] List<int> _ndStack = new List<int>();

        public delegate NightDraftBasePlayer CreateNightDraftPlayerDelegate(NightDraft.NightDraft draft, NightDraftDirector director, Action<string> onComplete);
        public ProgressionManager(CreateNightDraftPlayerDelegate createPlayerFunction)
        {
            _createDraftPlayer = createPlayerFunction;
        }

        public ProgressionManager(CreateNightDraftPlayerDelegate createPlayerFunction, List<ProgressMapSaveBlob> save) : this(createPlayerFunction)
        {
            if(save != null)
            {
                for (int i = 0; i < save.Count; i++)
                {
                    // When a map appears twice in the save, the first entry is kept and later ones
                    // are dropped.
                    if(_loadedData.ContainsKey(save[i].mapName))
                        Debug.LogError("Two entries for progress map '" + save[i].mapName + "' were found in the save data!");
                    else
                        _loadedData.Add(save[i].mapName, save[i]);
                }
            }
        }

        /// <summary>
        /// Gets the Progress Map State Tracker for the given map. If one doesnt exist, a new one is created.
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public ProgressMapStateTracker GetTracker(ProgressionMap map)
        {
            if(map == null)
                return null;
            // Trackers are created lazily, on the first request for their map.
            if(!_stateTree.ContainsKey(map.name))
            {
                if(_loadedData.ContainsKey(map.name))
                {
                    _stateTree.Add(map.name, new ProgressMapStateTracker(map, _loadedData[map.name], _createDraftPlayer));
                    // Removed so ToSaveData does not write both this blob and the tracker's blob
                    // for the same map.
                    _loadedData.Remove(map.name);
                }
                else
                {
                    ProgressMapStateTracker tracker = new ProgressMapStateTracker(map, _createDraftPlayer);
                    _stateTree.Add(map.name, tracker);
                }
            }
            return _stateTree[map.name];
        }

        public void RollBackTrackerTo(ProgressNode node)
        {
            if(node == null)
                return;
            ProgressMapStateTracker tracker = GetTracker(node.mapRef);
            if(tracker != null)
            {
                tracker.RollBackTo(node);
                // Repeats for the node that owns this map, up the chain until a map has no parent.
                RollBackTrackerTo(node.mapRef.parent);
            }
        }

        /// <summary>
        /// Gets the blobs from all loaded trackers as well as all un-loaded blobs, forming the data for a save file
        /// </summary>
        /// <returns></returns>
        internal List<ProgressMapSaveBlob> ToSaveData(bool saveNDStack)
        {
            // Maps never opened this session are written back from their loaded blobs, so their
            // progress is kept.
            List<ProgressMapSaveBlob> data = new List<ProgressMapSaveBlob>();
            data.AddRange(_loadedData.Values);
            foreach (var trackerData in _stateTree.Values)
            {
                data.Add(trackerData.SaveStateToBlob(saveNDStack));
            }

            return data;
        }

        /// <summary>
        /// Determines if a node is currently the active node in its progress map
        /// </summary>
        /// <param name="node"></param>
        /// <param name="checkParents">Also checks if all of the nodes parent nodes (recursively) are active as well to determine if this node is truly active.</param>
        /// <returns></returns>
        public bool IsProgressNodeActive(ProgressNode node, bool checkParents=false)
        {
            if(node != null)
            {
                // A node whose graph is not a ProgressionMap yields no tracker, so the result is
                // false.
                ProgressMapStateTracker tracker = GetTracker(node.graphRef as ProgressionMap);
                // With checkParents, the owning node in the parent map must also be active,
                // recursively up to the root map.
                if(tracker != null)
                    return tracker.currentState.currentNode == node && (!checkParents || node.mapRef.parent == null || IsProgressNodeActive(node.mapRef.parent, true));
            }
            return false;
        }

        /// <summary>
        /// Determines if a node is currently the active node or has already been passed in its progress map
        /// </summary>
        /// <param name="node"></param>
        /// <param name="checkParents">Also checks if all of the nodes parent nodes (recursively) are active or passed as well to determine if this node is truly active or passed.</param>
        /// <returns></returns>
        public bool IsProgressNodePassedOrActive(ProgressNode node, bool checkParents=false)
        {
            if(node != null)
            {
                ProgressMapStateTracker tracker = GetTracker(node.graphRef as ProgressionMap);
                // HasPassed also counts the current node, so this covers both passed and active.
                if(tracker != null)
                    return tracker.currentState.HasPassed(node) && (!checkParents || node.mapRef.parent == null || IsProgressNodePassedOrActive(node.mapRef.parent, true));
            }
            return false;
        }

        /// <summary>
        /// Determines if a node has been passed but is not the current node in its progress map
        /// </summary>
        /// <param name="node"></param>
        /// <param name="checkParents">Also checks if all of the nodes parent nodes (recursively) are active or passed as well to determine if this node is truly active or passed.</param>
        /// <returns></returns>
        public bool IsProgressNodePassed(ProgressNode node, bool checkParents=false)
        {
            if(node != null)
            {
                ProgressMapStateTracker tracker = GetTracker(node.graphRef as ProgressionMap);
                // Parents are checked with passed-or-active, so a parent that is its map's current
                // node still qualifies.
                if(tracker != null)
                    return tracker.currentState.HasPassed(node) && tracker.currentState.currentNode != node && (!checkParents || node.mapRef.parent == null || IsProgressNodePassedOrActive(node.mapRef.parent, true));
            }
            return false;
        }
    }
}
