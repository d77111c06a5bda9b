using System;
using System.Collections.Generic;
using VelveZo.Core.Graphs;
using UnityEngine;

namespace VelveZo.Progression
{
    /// <summary>
    /// ProgressionMap contains all the nodes within a finite state progress map graph. 
    /// </summary>
    [CreateAssetMenu(menuName="VelveZo/Progress Map")]
    public class ProgressionMap : SerializableGraph, IUniquelyNamedObject
    {
        /// <summary>
        /// Node in another map that this map hangs under. It is null for a root map, which ends
        /// parent walks in ProgressionManager.
        /// </summary>
        [SerializeField] ProgressNode _parent;

        public ProgressNode parent
        {
            get {
                return _parent;
            }
        }

        [SerializeField, HideInInspector] ProgressNode _debugNode;
        public ProgressNode debugNode
        {
            get {
                return _debugNode;
            }
            set {_debugNode=value;}
        }

        [HideInInspector] public VelveZo.JalriRix.SceneContext _context;

        public string uniqueName
        {
            get {
                // The asset name serves as the unique name. It is also the key for trackers and
                // save blobs.
                return base.name;
            }
        }

        public void Register()
        {
            UniqueNameTracker.RegisterObject<ProgressionMap>("ProgressionMap", this);
        }

        // sets the calling pattern of this Progress map when serializing with a scene
        public void SyncCallingPattern()
        {
            // Gathers object slots from each node's script or director, depending on useScript.
            List<JalriRix.SceneObjectSlot> calls = new List<JalriRix.SceneObjectSlot>();
            foreach (ProgressNode node in this)
            {
                if(node.useScript && node.script != null)
                    calls.AddRange(node.script._objectSlots);
                if(!node.useScript && node.director != null)
                    calls.AddRange(node.director._objectSlots);
            }

            _context.SyncCallingPattern("ProgressionMap - " + name, calls);
        }

        /// <summary>
        /// Returns a node by its ID.  Nodes are effectively readonly as they are choreographed within the graph, this function should be used instead of accessing nodes directly.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ProgressNode GetProgressNode(int id)
        {
            // Null when the id is missing or belongs to a node that is not a ProgressNode.
            GraphNode node = GetNode(id);
            return node as ProgressNode;
        }

        public List<int> GetPathFromStartToNode(ProgressNode node)
        {
            // Logs the error but still runs the search.
            if(!ContainsNode(node))
                Debug.LogError("Could not find path; Node is not a part of this progress map");

            return GetPathRecursive(node, null, null);
        }

        private List<int> GetPathRecursive(ProgressNode node, List<ProgressNode> visited, List<int> path)
        {
            if(path == null)
            {
                path = new List<int>();
                // Seeds the path with the target, so the returned list ends at the node.
                path.Add(node.id);
            }
            if(visited == null)
            {
                visited = new List<ProgressNode>();
                // The target counts as visited, so a loop back to it is not walked again.
                visited.Add(node);
            }

            if(node == entryProgressNode)
                return path;

            GraphNodePort inPort = node.GetPort("In");
            for (int i = 0; i < inPort.connectionCount; i++)
            {
                ProgressNode par = inPort.GetConnection(i).selfNode as ProgressNode;
                // visited is never cleared on backtrack, so a node reached in one branch is not
                // explored again in another.
                if(visited.Contains(par))
                {
                    continue;
                }
                visited.Add(par);
                // Prepending each parent keeps the path ordered from entry to node.
                path.Insert(0, par.id);
                var result = GetPathRecursive(par, visited, path);
                if(result != null)
                    return result;
                path.RemoveAt(0);
            }

            return null;
        }

        public ProgressNode entryProgressNode
        {
            get {
                return entryNode as ProgressNode;
            }
        }
    }
}
