/*
 * A node in a serializable graph that keeps named ports in a dictionary for lookup by name and in
 * a list for lookup by index. Port connections are not serialized directly: before serialization
 * they are written to a JSON string that holds, per port, its name plus each connected node's id
 * and port name, and DeserializePortConnections rebuilds them from that string. After Unity
 * deserializes a node, it recreates the ports through InitializePorts, marks the node deserialized
 * and asks the owning graph to fill its node dictionary and restore port connections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Core.Graphs
{
    /// <summary>
    /// Baseline for nodes within graphs.
    /// </summary>
    public class GraphNode : ScriptableObject, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Keys for the JSON written by SerializePortConnections and read by
        /// DeserializePortConnections; changing one stops connection data that is already saved
        /// from being read.
        /// </summary>
        protected const string  KEY_NODE_PORTS          = "_p";
        protected const string  KEY_PORT_CONNECTIONS    = "con";
        protected const string  KEY_PORT_NAME           = "nam";
        protected const string  KEY_CONNECTION_PORTID   = "pid";
        protected const string  KEY_CONNECTION_PORTBACKUPNAME
                                                        = "pn";

        private bool                                    _deserialized;
        [SerializeField]
        private SerializableGraph                       _grph;
        [SerializeField]
        private int                                     _id                     = -1;
        [SerializeField]
        private Vector2                                 _pos                    = Vector2.zero;
        /// <summary>
        /// _ports and _portList hold the same ports and change together only in RegisterPort and
        /// RemovePort; neither is serialized, since only _portsJSON persists.
        /// </summary>
        private Dictionary<string, GraphNodePort>       _ports                  = new Dictionary<string, GraphNodePort>();
        private List<GraphNodePort>                     _portList               = new List<GraphNodePort>();

        /// <summary>
        /// Connection data as JSON, rewritten on every OnBeforeSerialize.
        /// </summary>
        [SerializeField]
        private string                                  _portsJSON              = "{}";

        public SerializableGraph    graphRef            { get { return _grph; } }
        public int                  id                  { get { return _id; } }
        public Vector2              position            { get { return _pos; } set { _pos = value; } }
        public int                  portCount           { get { return _ports.Count; } }
        public virtual GraphNodePort
                                    next                { get { return GetPort("Next"); } }
        public virtual Vector2      nodeSize            { get { return new Vector2(260, 100); } }
        public bool                 isDeserialized      { get { return _deserialized; } }

        public GraphNodePort        RegisterPort(GraphNodePort port)
        {
            // A duplicate name is ignored, but the argument is still returned, so the caller gets
            // back its own port rather than the one already registered.
            if(!_ports.ContainsKey(port.name))
            {
                _ports.Add(port.name, port);
                _portList.Add(port);
            }
            return port;
        }
        public void                 RemovePort(string portName)
        {
            if(_ports.ContainsKey(portName))
            {
                // The list entry is looked up through the dictionary, so the dictionary entry has
                // to be removed last.
                _portList.Remove(_ports[portName]);
                _ports[portName].ClearAllConnections();
                _ports.Remove(portName);
            }
        }
        public void                 ClearAllPortConnections()
        {
            foreach(GraphNodePort p in _ports.Values)
            {
                p.ClearAllConnections();
            }
        }
        public GraphNodePort        GetPort(string name)
        {
            if(_ports.ContainsKey(name))   
                return _ports[name];
            return null;
        }
        public GraphNodePort        GetPort(int index)
        {
            // Indexes follow registration order, shifted by any removals, and an out-of-range
            // index gives null instead of throwing.
            if(index >= 0 && index < _portList.Count) 
                return _portList[index];
            return null;
        }
        public virtual string       GetPainterType()            { return "NodeContentPainter"; }
        public virtual void         InitializePorts() { }

        public void OnBeforeSerialize()
        {
            SerializePortConnections();
        }

        public void OnAfterDeserialize()
        {
            // Ports have to be recreated through InitializePorts before the graph restores
            // connections, because DeserializePortConnections matches saved names against _ports.
            InitializePorts();
            _deserialized = true;
            _grph.TryFillNodeDictionary();
            _grph.TryDeserializePorts();
        }
        public void SerializePortConnections()
        {
            List<object> portsArray = new List<object>();
            foreach(string portName in _ports.Keys)
            {
                GraphNodePort p = _ports[portName];
                Dictionary<string, object> dictP = new Dictionary<string, object>();
                dictP.Add(KEY_PORT_NAME, portName);
                List<object> connections = new List<object>();
                for (int i = 0; i < p.connectionCount; ++i)
                {
                    Dictionary<string, object> dictCon = new Dictionary<string, object>();
                    // Each connection stores the other port's node id and port name, which is
                    // enough to find it again through the graph's GetNode and that node's GetPort.
                    // Example: a port Next linked to port In on node 4 gives
                    // {"nam":"Next","con":[{"pid":4,"pn":"In"}]}.
                    dictCon.Add(KEY_CONNECTION_PORTID, p.GetConnection(i).selfNode.id);
                    dictCon.Add(KEY_CONNECTION_PORTBACKUPNAME, p.GetConnection(i).name);
                    connections.Add(dictCon);
                }
                dictP.Add(KEY_PORT_CONNECTIONS, connections);
                portsArray.Add(dictP);
            }
            DataHelper data = new DataHelper();
            data.SetList(KEY_NODE_PORTS, portsArray);
            _portsJSON = data.ToJSON();
        }
        public void DeserializePortConnections()
        {
            Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(_portsJSON);
            List<object> portsArray = (List<object>)data[KEY_NODE_PORTS];
            foreach(object obj in portsArray)
            {
                Dictionary<string, object> dictP = (Dictionary<string, object>)obj;
                string name = (string)dictP[KEY_PORT_NAME];
                // A saved port name with no registered port is logged and skipped.
                if (this._ports.ContainsKey(name))
                {
                    List<object> connections = (List<object>)dictP[KEY_PORT_CONNECTIONS];
                    foreach (object con in connections)
                    {
                        Dictionary<string, object> conD = (Dictionary<string, object>)con;
                        int             nodeID = (int)conD[KEY_CONNECTION_PORTID];
                        string          portBackupName = (string)conD[KEY_CONNECTION_PORTBACKUPNAME];
                        // A connection whose node or port cannot be found is logged and dropped;
                        // the rest are added to this node's port.
                        GraphNode       conNode = _grph.GetNode(nodeID);
                        if (conNode != null)
                        {
                            GraphNodePort conPort = conNode.GetPort(portBackupName);
                            if (conPort != null )
                            {
                                this._ports[name].AddConnection (conPort);
                            }
                            else
                            {
                                UnityEngine.Debug.Log ("No connected port called " + portBackupName);
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.Log ("Could not find node " + nodeID + " from node " + id + "." + name);
                        }
                    }
                }
                else
                {
                    UnityEngine.Debug.Log ("no port by that name: " + name);
                }
            }
        }
    }
}
