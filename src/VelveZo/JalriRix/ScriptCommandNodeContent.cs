/*
 * Graph node that wraps one ScriptCommand and lays out its ports from the command's parameters and
 * attributes. InitializePorts registers an input port per visible parameter, a Last port, fixed
 * Next_ choice ports, one NextOption_ port per list item, the default Next port and a Return port,
 * sizing the node before and after. JalriRix reads active, next and commandName when walking the
 * graph. ScriptThreadMetaData's parallel triggers name the Next_ and NextOption_ ports made here.
 */
using System;
using System.Collections.Generic;
using VelveZo.Core.Graphs;
using UnityEngine;
using UnityEngine.Events;

namespace VelveZo.JalriRix
{
    #region base node content

    public class ScriptCommandNodeContent : GraphNode
    {
        protected const string KEY_COMMAND = "cmd";
        protected const string KEY_PARAMETERS = "prm";
        protected const string KEY_ACTIVE = "act";

        /// <summary>
        /// _cmd and _actv are the saved state of the node; ports and size are rebuilt from _cmd by
        /// InitializePorts.
        /// </summary>
        [SerializeField]
        protected ScriptCommand _cmd;
        [SerializeField]
        bool _actv = true;

        ReturnPort _returnPort;

        string[] _choices = new string[0];
        Vector2 _commandNodeSize = new Vector2(260, 200);
        /// <summary>
        /// Keyed by the full port name, including the Param_ prefix.
        /// </summary>
        Dictionary<string, ParameterPort> _parameterPorts = new Dictionary<string, ParameterPort>();

        public ScriptCommandNodeContent()
        {

        }

        /// <summary>
        /// An inactive node is skipped during a run: JalriRix walks on from its Next port without
        /// creating a thread.
        /// </summary>
        public bool active
        {
            get { return _actv; }
            set
            {
                _actv = value;
            }
        }

        /// <summary>
        /// Null when the command hides its Next port, which ends the walk at this node.
        /// </summary>
        public override GraphNodePort next
        {
            get
            {
                return GetPort("Next");
            }
        }

        public string[] choices
        {
            get
            {
                return _choices;
            }
        }

        public override Vector2 nodeSize
        {
            get
            {
                return _commandNodeSize;
            }
        }

        public string commandName
        {
            get
            {
                return _cmd.methodName;
            }
        }

        public ScriptCommand command
        {
            get { return _cmd; }
        }

        public ReturnPort returnPort
        {
            get
            {
                return _returnPort;
            }
        }
       
        public void InitWithCommand(string cmd)
        {
            _cmd = new ScriptCommand(cmd);
        }

        /// <summary>
        /// Runs the command directly with the given context and metadata and returns its result.
        /// </summary>
        public virtual object GetValue(SceneContext context, ScriptThreadMetaData meta)
        {
            return command.Execute(context, meta);
        }

        /// <summary>
        /// A NodePainterTypeAttribute on the command overrides the default painter name.
        /// </summary>
        public override string GetPainterType()
        {
            NodePainterTypeAttribute att = _cmd.GetAttribute<NodePainterTypeAttribute>();
            if (att != null)
                return att.typeName;

            return "ScriptCommandNodeContentPainter";
        }

        #region ports

        /// <summary>
        /// Takes the bare parameter name and adds the Param_ prefix. Returns null for parameters
        /// without a port.
        /// </summary>
        public ParameterPort GetParameterPort(string name)
        {
            if (_parameterPorts.ContainsKey("Param_" + name))
                return _parameterPorts["Param_" + name];
            return null;
        }

        public NextPort GetParallelPort(string id)
        {
            if (GetPort(id) != null)
                return (NextPort)GetPort(id);
            return null;
        }



        /// <summary>
        /// Recomputes height as 30 plus each parameter's height, moving each parameter port to the
        /// y where its row starts. Example: two parameters of height 18 put ports at 30 and 48 and
        /// give a height of 66; with no parameters, the height of 30 is below 36 and becomes 42.
        /// Width changes only when the command has a NodeWidthAttribute, otherwise staying 260.
        /// </summary>
        public void ResizeNode()
        {
            _commandNodeSize.y = 30;

            for (int i = 0; i < _cmd.parameterCount; i++)
            {
                if (_cmd.GetParameter(i) != null)
                {
                    if (GetParameterPort(_cmd.GetParameter(i).name) != null)
                        GetParameterPort(_cmd.GetParameter(i).name).offset = new Vector2(-4, _commandNodeSize.y);

                    _commandNodeSize.y += _cmd.GetParameter(i).height;
                }
            }
            if (_cmd.GetAttribute<NodeWidthAttribute>() != null)
            {
                _commandNodeSize.x = _cmd.GetAttribute<NodeWidthAttribute>().width;
            }
            if (_commandNodeSize.y < 36)
                _commandNodeSize.y = 42;
        }



        /// <summary>
        /// ResizeNode runs first so nodeSize is ready for placing the right-hand and Return ports.
        /// It runs again at the end because the first call came before the parameter ports existed
        /// and could not place them.
        /// </summary>
        public override void InitializePorts()
        {
            ResizeNode();

            bool hideNextLastPorts = (_cmd.GetAttribute<HideNextLastPortsAttribute>() != null) ? true : false;
            List<string> hiddenParameterNames = new List<string>();
            List<HideParamPortAttribute> hiddenParamPortAttributes = _cmd.GetAttributes<HideParamPortAttribute>();
            foreach(HideParamPortAttribute hiddenParamPortAttribute in hiddenParamPortAttributes)
            {
                hiddenParameterNames.Add(hiddenParamPortAttribute.paramName);
            }
            //add parameter ports
            for (int i = 0; i < _cmd.parameterCount; i++)
            {
                Parameter param = _cmd.GetParameter(i);
                //don't want to register parameter ports for unsupported parameters or Metadata
                if (!hiddenParameterNames.Contains(param.name) && !(param.GetType() == typeof(UnsupportedParameter)) && !(param.GetType() == typeof(MetaDataParameter)))
                {
                    // The starting y of i * 18 + 26 is replaced by the final ResizeNode call.
                    ParameterPort port = new ParameterPort(this, "Param_" + param.name, new Vector2(-4, i * 18 + 26), param.rawValueType);
                    RegisterPort(port);
                    // Dictionary.Add throws on a repeated name, so ports are initialized once per
                    // node.
                    _parameterPorts.Add(port.name, port);
                }
            }
            if (!hideNextLastPorts)
            {
                //last port is always registered
                RegisterPort(new LastPort(this, "Last", new Vector2(-4, 8)));

                // Example: choices A and B give ports Next_A at y 36 and Next_B at y 54 on the
                // right edge. These are the ports TriggerParallelThread(string) names.
                if (command.GetAttribute<MultipleChoiceNodeAttribute>() != null)
                {
                    //register nextoption ports
                    _choices = command.GetAttribute<MultipleChoiceNodeAttribute>().choices;
                    for (int i = 0; i < _choices.Length; i++)
                    {
                        RegisterPort(new NextPort(this, "Next_" + _choices[i], new Vector2(nodeSize.x + 4, 36 + i * 18)));
                    }
                }
                UpdateVariableChoiceNodePorts();

                //next port is always registered
                if (command.GetAttribute<HideDefaultNextNodeAttribute>() == null)
                {
                    RegisterPort(new NextPort(this, "Next", new Vector2(nodeSize.x + 4, 8)));
                }
            }

            //register return port if command returns any value
            if (_cmd.returnType != typeof(void) && _cmd.returnType != typeof(System.Collections.IEnumerator))
            {
                _returnPort = (ReturnPort)RegisterPort(new ReturnPort(this, "Return", new Vector2(nodeSize.x - 12, nodeSize.y + 4), _cmd.returnType));
            }
            ResizeNode();
        }

        /// <summary>
        /// Adds one NextOption_i port per item of the list parameter named by the attribute.
        /// Example: yBase 40, yInterval 20 and three items give NextOption_0 to NextOption_2 at y
        /// 40, 60 and 80.
        /// </summary>
        void UpdateVariableChoiceNodePorts()
        {
            if (command.GetAttribute<VariableChoiceNodeAttribute>() != null)
            {
                VariableChoiceNodeAttribute att = command.GetAttribute<VariableChoiceNodeAttribute>();
                ListParameter listParam = (ListParameter)command.GetParameter(att.listParameterName);

                float yBase = att.yBase;
                float yInterval = att.yInterval;

                for (int i = 0; i < listParam.listValue.Count; i++)
                {
                    RegisterPort(new NextPort(this, "NextOption_" + i, new Vector2(nodeSize.x + 4, yBase + i * yInterval)));
                }
            }
        }
        /// <summary>
        /// Brings the NextOption_ ports in line with the list's current length without touching
        /// existing ones. Missing ports are added, and surplus ports from the first index past the
        /// list upward are removed. Example: a list shrinking from three items to one keeps
        /// NextOption_0 and removes NextOption_1 and NextOption_2; an empty list removes from
        /// NextOption_0 on.
        /// </summary>
        public void SoftUpdateVariableChoiceNodePorts()
        {
            int selectedPort = 0;
            if (command.GetAttribute<VariableChoiceNodeAttribute>() != null)
            {
                VariableChoiceNodeAttribute att = command.GetAttribute<VariableChoiceNodeAttribute>();
                ListParameter listParam = (ListParameter)command.GetParameter(att.listParameterName);

                float yBase = att.yBase;
                float yInterval = att.yInterval;

                for (int i = 0; i < listParam.listValue.Count; i++)
                {
                    if (GetPort("NextOption_" + i) == null)
                    {
                        RegisterPort(new NextPort(this, "NextOption_" + i, new Vector2(nodeSize.x + 4, yBase + i * yInterval)));
                    }
                    selectedPort = i + 1;
                }
                // Stops at the first gap, so ports after a missing index are kept.
                while (GetPort("NextOption_" + selectedPort) != null)
                {
                    RemovePort("NextOption_" + selectedPort);
                    selectedPort++;
                }
            }
        }
        #endregion
    }

    #endregion
}
