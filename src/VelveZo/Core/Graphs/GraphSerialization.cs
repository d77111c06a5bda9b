/*
 * Models a graph whose ports link to each other in both directions, and a ScriptableObject graph
 * that keeps its nodes in a serialized list. After Unity deserializes that list, the graph
 * rebuilds an id-keyed dictionary from it. OnAfterDeserialize fills the dictionary first and then
 * restores port links, but only once every stored node reports itself deserialized.
 * OnBeforeSerialize copies the dictionary back into the list when their sizes match. Entry-node
 * lookup, ID generation and node queries all read the dictionary, so they find nothing until it
 * has been filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using VelveZo.Core.Graphs;

namespace VelveZo.Core.Graphs
{
	public class GraphNodePort
	{
		private GraphNode _selfNode	= null;
		private string _name 		= string.Empty;
		private Vector2 _offset 	= Vector2.zero;
		/// <summary>
		/// Links are kept on both ends: AddConnection and RemoveConnection update this list and the
		/// other port's list together.
		/// </summary>
		private List<GraphNodePort> _connections = new List<GraphNodePort>();

		public GraphNodePort(GraphNode node, string portName, Vector2 offst)
		{
			_selfNode 	= node;
			_offset 	= offst;
			_name 		= portName;
		}

		public Vector2 offset
		{
			get { return _offset; }
			set { _offset = value; }
		}

		public Vector2 position
		{
			get
			{
				// A port without a node uses its offset as its position. Otherwise the offset is
				// relative to the node: a node at (100, 50) with offset (24, 0) gives (124, 50).
				return _selfNode != null ? (_selfNode.position + _offset) : _offset;
			}
		}

		public int connectionCount{ get { return _connections.Count; } }
		public GraphNode selfNode{ get { return _selfNode; } }
		public string name{ get { return _name; } }
		public virtual string icon{ get { return "port_default.png"; } }
		public virtual Vector2 size{ get { return new Vector2(24, 24); } }

		public GraphNodePort mainConnection
		{
			get { return GetConnection(0); }
		}

		public GraphNodePort GetConnection(int i)
		{
			// An out-of-range index gives null rather than throwing, so mainConnection is null for
			// an unconnected port.
			if (i < 0 || i >= _connections.Count)
			{
				return null;
			}

			return _connections[i];
		}

		public virtual Color GetConnectionColor(int i)
		{
			return new Color(0.6f, 0.6f, 0.6f);
		}

		public virtual Texture GetConnectionIcon(int i)
		{
			return null;
		}

		public virtual void OnConnectionClick(GraphNodePort port){}


		public virtual bool IsConnectionValidTo(GraphNodePort port)
		{
			return true;
		}

		// This function checks for less strict reasons that a port can't have another connection
		private bool IsConnectionEverValidTo(GraphNodePort port)
		{
			// Rejects a link to a port on the same node, to this port itself, or to a port already
			// linked, so a repeated AddConnection changes nothing.
			return port._selfNode != _selfNode && port != this && !_connections.Contains(port);
		}

		public void AddConnection(GraphNodePort port)
		{
			// Both ports' overridable checks and both structural checks must pass; if any one
			// fails, neither side changes.
			if (IsConnectionValidTo(port) && IsConnectionEverValidTo(port) && port.IsConnectionValidTo(this) && port.IsConnectionEverValidTo(this))
			{
				if (!_connections.Contains(port))
				{
					_connections.Add(port);
				}

				if (!port._connections.Contains(this))
				{
					port._connections.Add(this);
				}
			}
		}

		public void RemoveConnection(GraphNodePort port)
		{
			if (_connections.Contains(port))
			{
				_connections.Remove(port);
			}

			if (port._connections.Contains(this))
			{
				port._connections.Remove(this);
			}
		}

		public void ClearAllConnections()
		{
			// Each RemoveConnection drops the first entry of this list, so the loop ends once the
			// list is empty.
			while (_connections.Count > 0)
			{
				RemoveConnection(_connections[0]);
			}
		}
	}
}

namespace VelveZo.Core.Graphs
{
	/// <summary>
	/// Allowed once per class or method; the constructor's argument replaces the default type name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple=false)]
	public class NodePainterTypeAttribute : Attribute
	{
		private string _typeName 	= "EditorGraphNode";
		public NodePainterTypeAttribute(string type)
		{
			_typeName 		= type;
		}

		public string typeName{ get { return _typeName; } }
	}
}
namespace VelveZo.Core.Graphs
{
	[System.Serializable]
	public class SerializableGraph : ScriptableObject, ISerializationCallbackReceiver, System.Collections.IEnumerable
	{
	    GraphNode _cachedEntryNode = null;

		[SerializeField, HideInInspector]
		List<GraphNode> _sGrphObjs = new List<GraphNode>();

		[SerializeField, HideInInspector]
		int _entryID	= -1;

		Dictionary<int, GraphNode> _nodeLibrary = new Dictionary<int, GraphNode>();

		public GraphNode entryNode
		{
		    get
		    {
		        // With no stored entry, the getter takes the cached node's id, or failing that
		        // whichever key the dictionary enumerates first.
		        if (_entryID < 0)
		        {
		            if (_cachedEntryNode != null)
		            {
		                _entryID = _cachedEntryNode.id;
		            }
		            else if (_nodeLibrary.Keys.Count > 0)
		            {
		                _entryID = new List<int>(_nodeLibrary.Keys)[0];
		            }
		        }

		        if (_cachedEntryNode == null || _cachedEntryNode.id != _entryID)
		        {
		            // If the id is not in the dictionary, the previous cache is returned
		            // unchanged, which is null on a fresh graph.
		            if (_nodeLibrary.ContainsKey(_entryID))
		            {
		                _cachedEntryNode = _nodeLibrary[_entryID];
		            }
		        }

		        return _cachedEntryNode;
		    }

			set
			{
			    _cachedEntryNode = value;
			    _entryID = _cachedEntryNode.id;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _nodeLibrary.Values.GetEnumerator();
		}

		public void Serialize()
		{
			OnBeforeSerialize();
		}

		public void OnBeforeSerialize()
		{
			// Sort through dictionary and create serialized lists; a graph whose table did not
			// fill with every stored node keeps its stored list.
			if(_nodeLibrary.Count == _sGrphObjs.Count)
				_sGrphObjs = new List<GraphNode>(_nodeLibrary.Values);
		}

		public bool allChildrenDeserialized
		{
			get
			{
				for(int i = 0; i < _sGrphObjs.Count; i++)
				{
					if(!_sGrphObjs[i].isDeserialized)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void TryDeserializePorts()
		{
			if(allChildrenDeserialized)
			{
				foreach(GraphNode gn in _nodeLibrary.Values)
				{
					gn.DeserializePortConnections();
				}
			}
		}

		public void TryFillNodeDictionary()
		{
			if(allChildrenDeserialized)
			{
				// Dictionary.Add throws on a repeated node id; when called from
				// OnAfterDeserialize, that exception is caught and logged.
				_nodeLibrary = new Dictionary<int, GraphNode>();
				foreach(GraphNode gn in _sGrphObjs)
				{
					_nodeLibrary.Add(gn.id, gn);
				}
			}
		}

		public void OnAfterDeserialize()
		{
		    try
			{
				// TryDeserializePorts walks the dictionary, so the dictionary must be filled first
				// or no node's ports are restored.
				TryFillNodeDictionary();
				TryDeserializePorts();
			}
			catch(Exception ex)
			{
				Debug.LogError("Error deserializing graph at node. Graph will not be saved until correctly deserialized.\n\n" + ex.Message + "\n\n" + ex.StackTrace);
			}
		}

		public int GetNewNodeID()
		{
			// Random.Range with ints excludes its upper bound, so ids fall in 1..9999998. The loop
			// retries until it finds an id not already in the dictionary.
			int i = UnityEngine.Random.Range(1, 9999999);

			while(_nodeLibrary.ContainsKey(i))
			{
				i = UnityEngine.Random.Range(1, 9999999);
			}

			return i;
		}

		public GraphNode GetNode(int id)
		{
			if(!_nodeLibrary.ContainsKey(id))
			{
				return null;
			}
			return _nodeLibrary[id];
		}

		public bool ContainsNode(GraphNode node)
		{
			return _nodeLibrary.ContainsValue(node);
		}

		public void CullUnusedNodes()
		{
			foreach(GraphNode node in _nodeLibrary.Values)
			{

			}
		}
	}
}
