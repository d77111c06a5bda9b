/*
 * Runs a node graph as a script: a run starts at an entry node, walks connected ports depth-first,
 * and turns each active command node into a ScriptThread whose completion continues the walk from
 * that thread's next port. Threads loaded while one port's targets are executed start together
 * only after all of those targets have run. _nodeQueue and _currentThreads together decide when
 * the run is over. _scriptState goes from Idle to Running, possibly through Paused or Cancelling,
 * and back to Idle, with onStarted and onComplete marking each run's start and end. The asset also
 * keeps the list of scene object slots that command parameters ask for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VelveZo.Core;
using VelveZo.Core.Graphs;
using UnityEngine;

namespace VelveZo.JalriRix
{
    [CreateAssetMenu(menuName = "VelveZo/JalriRix")]
    public class JalriRix : SerializableGraph
    {
        #region classvars

        /// <summary>
        /// When false, a run request made while the script is Running or Cancelling is dropped.
        /// When true, the new run starts alongside the current one and shares its thread list and
        /// state.
        /// </summary>
        public bool allowMultipleCalls = false;

        public bool debug;
        /// <summary>
        /// Idle, Running, Paused or Cancelling. TryFinishScript is the one place that returns it to
        /// Idle.
        /// </summary>
        ScriptState _scriptState = ScriptState.Idle;
       

        [NonSerialized]
        public Rect currentCameraPos = Rect.MinMaxRect(0, 0, 0, 0);

        public event MessageDelegate onStarted;
        /// <summary>
        /// onComplete fires on each return to Idle, including after a stop. JalriRixPlayer attaches
        /// a one-shot handler to it.
        /// </summary>
        public event MessageDelegate onComplete;

        /// <summary>
        /// Only synced with the object slots in Awake and OnEnable. Runs use the context passed to
        /// them, and Run passes null.
        /// </summary>
        public SceneContext context = new SceneContext();

        /// <summary>
        /// Threads started and not yet finished. A thread leaves this list in OnThreadFinished or
        /// when a hard Stop clears it; while Paused, the list is kept for Resume.
        /// </summary>
        List<ScriptThread> _currentThreads = new List<ScriptThread>();
        /// <summary>
        /// Threads loaded during the current walk but not yet started; RunLoadedThreads drains it.
        /// </summary>
        Queue<ScriptThread> _threadQueue = new Queue<ScriptThread>();

        /// <summary>
        /// Nodes connected to a port being progressed that have not yet executed. While it is
        /// non-empty TryFinishScript does not end the run, so an early sibling with no threads
        /// cannot finish the script before later siblings execute.
        /// </summary>
        List<GraphNode> _nodeQueue = new List<GraphNode>();

        /// <summary>
        /// Saved but hidden from the inspector. It is rebuilt by UpdateObjectSlots and read
        /// directly by JalriRixPlayer.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public List<SceneObjectSlot> _objectSlots = new List<SceneObjectSlot>();

        #endregion

        /// <summary>
        /// Passes the slots to the context, labelled with the asset name, when the asset loads and
        /// again each time it is enabled.
        /// </summary>
        void Awake()
        {
            context.SyncCallingPattern("JalriRix - " + name, _objectSlots);
        }

        void OnEnable()
        {
            context.SyncCallingPattern("JalriRix - " + name, _objectSlots);
        }

        /// <summary>
        /// The list indexer throws ArgumentOutOfRangeException for an index outside 0 to
        /// objectSlotCount - 1.
        /// </summary>
        public SceneObjectSlot GetObjectSlot(int i)
        {
            return _objectSlots[i];
        }

        /// <summary>
        /// Linear search by id: returns the first slot with that id, or null when none has it.
        /// </summary>
        public SceneObjectSlot GetObjectSlot(string id)
        {
            for (int i = 0; i < _objectSlots.Count; i++)
            {
                if (_objectSlots[i].id == id)
                    return _objectSlots[i];
            }
            return null;
        }

        public int objectSlotCount
        {
            get
            {
                return _objectSlots.Count;
            }
        }

        /// <summary>
        /// Rebuilds the slot list from every UnityObjectParameter on every command node, keyed by
        /// the parameter's inputTag. An existing slot with that id is reused and its name, type and
        /// description refreshed; otherwise a new slot is made. Slots that no parameter uses any
        /// more are dropped, and a tag used by several parameters gives several entries.
        /// </summary>
        public void UpdateObjectSlots()
        {
            List<SceneObjectSlot> updatedList = new List<SceneObjectSlot>();
            foreach (GraphNode node in this)
            {

                if (node is ScriptCommandNodeContent)
                {
                    ScriptCommandNodeContent cNode = node as ScriptCommandNodeContent;
                    for (int i = 0; i < cNode.command.parameterCount; i++)
                    {
                        Parameter param = cNode.command.GetParameter(i);
                        if (param is UnityObjectParameter)
                        {
                            UnityObjectParameter uParam = param as UnityObjectParameter;
                            SceneObjectSlot slot = GetObjectSlot(uParam.inputTag);

                            if (slot != null)
                            {
                                slot.name = uParam.displayName;
                                slot.type = uParam.rawValueType;
                                slot.description = name + " - " + cNode.commandName;
                                updatedList.Add(slot);
                            }
                            else
                            {
                                updatedList.Add(new SceneObjectSlot(uParam.inputTag, uParam.displayName, uParam.rawValueType, name + " - " + cNode.commandName));
                            }
                        }
                    }
                }
            }
            _objectSlots = updatedList;
        }

        /// <summary>
        /// Paused counts as not busy, so a run requested while paused clears the paused threads and
        /// starts over.
        /// </summary>
        public bool isBusy
        {
            get
            {
                return _scriptState == ScriptState.Running || _scriptState == ScriptState.Cancelling;
            }
        }

        public bool isCancelling
        {
            get
            {
                
                return _scriptState == ScriptState.Cancelling;
            }
        }

        /// <summary>
        /// Compares exact type, so an entry node of a subclass of EntryNodeContent reports false.
        /// </summary>
        public bool hasEntryNode
        {
            get
            {
                return entryNode != null && entryNode.GetType() == typeof(EntryNodeContent);
            }
        }

        //returns true if entry point found, false if not
        public bool RunFromEntryPoint(string entryKey, SceneContext context)
        {
            // When several nodes share the key, graph enumeration order decides which one runs.
            // Subclasses of CustomEntryNodeContent also match. The context argument, not the
            // context field, is passed on.
            foreach (GraphNode node in this)
            {
                if (typeof(CustomEntryNodeContent).IsAssignableFrom(node.GetType()))
                {
                    if (((CustomEntryNodeContent)node).entryKey == entryKey)
                    {
                        RunFromNode(node, context);
                        return true;
                    }
                }
            }
            return false;
        }

        public void Run()
        {
            // Runs with a null context; RunWithContext supplies one.
            RunFromNode(entryNode, null);
        }

        public void RunWithContext(SceneContext context)
        {
            RunFromNode(entryNode, context);
        }

        void RunFromNode(GraphNode node, SceneContext context)
        {
            if (node == null)
            {
                Debug.LogError("Tried to run a script without an entry node! " + name);
                return;
            }

            // A run still busy goes on alone, or alongside this one when multiple calls are allowed.
            if (isBusy && !allowMultipleCalls)
                return;
            // A fresh run drops threads left over from an earlier run, while a concurrent run
            // keeps the current ones.
            if (!isBusy)
                _currentThreads.Clear();
            _scriptState = ScriptState.Running;
            // Fires before any node executes, so subscribers already see the state as Running.
            if (onStarted != null)
                onStarted();
            ExecuteNode(node, context);
        }

        /// <summary>
        /// A soft stop asks threads to wind down and keeps them listed, so the run ends through
        /// OnThreadFinished once the last one reports. A hard stop stops and drops them, so the
        /// TryFinishScript call below ends the run at once. Either way no further nodes are walked,
        /// since OnThreadFinished only progresses while Running.
        /// </summary>
        public void Stop(bool soft = true)
        {
            if (_scriptState == ScriptState.Idle)
                return;
            _scriptState = ScriptState.Cancelling;
            if (debug)
                Debug.Log("stopping script " + name);
            if (soft)
            {
                foreach (ScriptThread t in _currentThreads)
                {
                    t.SoftStop();
                }
            }
            else
            {
                foreach (ScriptThread t in _currentThreads)
                {
                    t.Stop();
                }
                _currentThreads.Clear();
            }

            // Clears pending siblings so the walk in progress no longer holds the run open.
            _nodeQueue.Clear();
            TryFinishScript();
        }

        /// <summary>
        /// Only acts while Running. A soft pause lets threads keep going, and OnThreadFinished
        /// holds back their completions. A hard pause stops each thread but keeps it listed so
        /// Resume can run it again.
        /// </summary>
        public void Pause(bool soft = true)
        {
            if (_scriptState == ScriptState.Running)
            {
                _scriptState = ScriptState.Paused;

                if(!soft)
                {
                    foreach (ScriptThread t in _currentThreads)
                    {
                        t.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Only acts while Paused. A thread that finished during the pause is still listed and is
        /// run again here if it reports not running.
        /// </summary>
        public void Resume()
        {
            if (_scriptState == ScriptState.Paused)
            {
                _scriptState = ScriptState.Running;
             
                // Iterates over a copy because Run can finish a thread at once, and
                // OnThreadFinished then removes it from _currentThreads. A thread still running
                // through a soft pause is left to finish once.
                ScriptThread[] tArray = _currentThreads.ToArray();
                int tnum = tArray.Length;
                for (int i = 0; i < tnum; i++)
                {
                    if (tArray[i] != null && !tArray[i].isRunning)
                        tArray[i].Run();
                }
            }
        }

        #region node logic
        /// <summary>
        /// Decides where the walk goes after node. An IfNodeContent picks its port from the
        /// context. An active command node becomes a queued thread, and the walk stops there until
        /// that thread finishes. An inactive command node is passed straight through, and other
        /// nodes continue from their next port.
        /// </summary>
        void ExecuteNode(GraphNode node, SceneContext context)
        {
            if (debug)
                Debug.Log("EXECUTING: " + node.GetType() + " " + node.id + " " + (node.GetType().IsAssignableFrom(typeof(ScriptCommandNodeContent)) ? ((ScriptCommandNodeContent)node).commandName : string.Empty));

            GraphNodePort next;
            if (node is IfNodeContent)
                next = (node as IfNodeContent).GetNext(context);
            else
                next = node.next;

            // Exact type checks: a subclass of ScriptCommandNodeContent falls to the last branch
            // and is walked through without running.
            if (node.GetType() == typeof(EntryNodeContent))
            {
                ProgressFromPort(next, context);
            }
            else if (node.GetType() == typeof(ScriptCommandNodeContent))
            {
                if (((ScriptCommandNodeContent)node).active)
                    LoadThread((ScriptCommandNodeContent)node, context);
                else
                {
                    ProgressFromPort(next, context);
                }
            }
            else
            {

                if (node != null)
                    ProgressFromPort(next, context);
                else
                    TryFinishScript();
            }
            // Checked after every node, so a walk that ends without loading threads finishes the
            // run here once no siblings remain.
            TryFinishScript();
        }

        /// <summary>
        /// Executes every node connected to port in connection order, then starts all threads they
        /// loaded together. A null port, such as a hidden Next port, ends this branch of the walk.
        /// </summary>
        void ProgressFromPort(GraphNodePort port, SceneContext context)
        {
            if (port == null)
                return;
            if (debug)
                Debug.Log("Progressing from port: " + port.name + " from " + port.selfNode.GetType() + "  connections: " + port.connectionCount);
            for (int i = 0; i < port.connectionCount; i++)//get all connected nodes
            {
                _nodeQueue.Add(port.GetConnection(i).selfNode);
            }
            for (int i = 0; i < port.connectionCount; i++)//execute all connected nodes in order
            {
                ExecuteNode(port.GetConnection(i).selfNode, context);
                // Remove takes the first matching entry, so a node connected twice stays counted
                // until both executions are done.
                _nodeQueue.Remove(port.GetConnection(i).selfNode);
            }

            RunLoadedThreads();
        }

        /// <summary>
        /// Continues the walk from a given NextPort without waiting for a thread to finish.
        /// </summary>
        public void RunParallelNode(NextPort port, SceneContext context)
        {
            ProgressFromPort(port, context);
        }
        #endregion

        #region thread logic

        //LoadThread/loadedThreads logic is in place to restrict the concurrent running of multiple commands to only
        //occur within the same stack frame. thread.Run() should only ever be called from within this script, never externally
        void LoadThread(ScriptCommandNodeContent content, SceneContext context)
        {
            if (debug)
                Debug.Log("loading thread on " + name + ": " + content.commandName);
            // The thread keeps its own context, which OnThreadFinished passes on to the nodes that
            // follow it.
            ScriptThread thread = new ScriptThread(this, content, context);

            thread.onThreadComplete += OnThreadFinished;

            // Listed as current before it starts, so the run stays open until this thread reports
            // back.
            _currentThreads.Add(thread);
            _threadQueue.Enqueue(thread);
        }

        void RunLoadedThreads()
        {
            while (_threadQueue.Count > 0)
            {
                if (debug)
                    Debug.Log("RUNNING thread on " + name + ": " + _threadQueue.Peek().nodeContentRef.commandName);
                // Run can finish a thread at once and recurse into ProgressFromPort, which drains
                // this same queue; the loop re-checks the count on each pass.
                _threadQueue.Dequeue().Run();
            }

            TryFinishScript();
        }

        /// <summary>
        /// Called by each thread on completion. While Paused nothing happens, so the thread stays
        /// listed and subscribed. Otherwise it is removed and unsubscribed, and the walk continues
        /// from its next port only while Running. During Cancelling the run just winds down.
        /// </summary>
        void OnThreadFinished(ScriptThread thread)
        {
            if (_scriptState != ScriptState.Paused)
            {
                _currentThreads.Remove(thread);
                if (debug)
                    Debug.Log("thead finished on " + name + ": " + thread.nodeContentRef.commandName + "  CURRENT THREADS: " + _currentThreads.Count);

                thread.onThreadComplete -= OnThreadFinished;
                if (_scriptState == ScriptState.Running)
                    ProgressFromPort(thread.GetNext(), thread.threadContext);

                TryFinishScript();
            }
        }

        //script should stop when 1) no threads are running and 2) script state is not Paused
        void TryFinishScript()
        {
            // The node walk must also be empty, not just the thread list. A run already finished
            // (Idle) is not finished again by the callers further up the walk.
            if (_currentThreads.Count == 0 && _nodeQueue.Count == 0 && _scriptState != ScriptState.Paused && _scriptState != ScriptState.Idle)
            {
                _scriptState = ScriptState.Idle;
                if (debug)
                    Debug.Log("successfully finished script " + name);
                if (onComplete != null)
                    onComplete();
            }
        }
        #endregion
    }
}
