/*
 * Plays a NightDraft as a coroutine by walking its object tree with a stack of linked-list nodes.
 * For each node it first runs and waits on any director functions for that node's id, then invokes
 * the handler that a subclass registered for the node's type. That handler may push children, jump
 * to a tag or object, end the run, or hand back a coroutine to wait on, all through the protected
 * helpers. After each node the walk moves to the next sibling, or climbs the stack to a parent's
 * next sibling. Resuming from a saved ID stack first replays the director-essential commands on
 * the path up to the saved root node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelveZo.Variables;
using VelveZo.JalriRix;
using VelveZo.Core;
using VelveZo.Dialogue;


namespace VelveZo.NightDraft {
    public class NightDraftBasePlayer {
        NightDraft _draft;
        NightDraftDirector _director;

        /// <summary>
        /// _onEnd is invoked by End with the endpoint's name.
        /// </summary>
        Action<string> _onEnd, _onAllowEnd;

        /// <summary>
        /// Set by handlers through RunCoroutine; after each node the walk waits on it before moving
        /// on, and it is cleared when a handler throws.
        /// </summary>
        protected Coroutine _currentCoroutine = null;

        List<OnObjectFiredCallback> _onObjectFiredEvents = new List<OnObjectFiredCallback>();

        public class OnObjectFiredCallback {
            public int objectID;
            public Action onFired;

            public OnObjectFiredCallback(int id, Action callback) {
                objectID = id;
                onFired = callback;
            }
        }

        /// <summary>
        /// Top is the node to run next, and the entries below are the nodes whose children led
        /// there. When a sibling list runs out, the walk goes on from the next sibling of the entry
        /// beneath.
        /// </summary>
        Stack<LinkedListNode<NightDraftObject>> _currentStack = new Stack<LinkedListNode<NightDraftObject>>();

        /// <summary>
        /// Null both on an empty stack and when a null node was pushed, and either case ends the
        /// run loops.
        /// </summary>
        LinkedListNode<NightDraftObject> _topNode {
            get {
                return _currentStack.Count > 0 ? _currentStack.Peek() : null;
            }
        }

        /// <summary>
        /// A director's draftLink overrides the passed draft; if both are null, no field is set and
        /// draft stays null.
        /// </summary>
        public NightDraftBasePlayer(NightDraft nDraft, NightDraftDirector dir, Action<string> onEnd) {
            if (dir != null && dir.draftLink != null) {
                nDraft = dir.draftLink;
            }

            if (nDraft != null) {
                _draft = nDraft;

                _director = dir;

                _onEnd = onEnd;

                if (draft != null) {
                    // Only root-level tags are indexed, so GoToTag can only reach tags in the root
                    // list; on duplicate names the first one is kept.
                    foreach (var scriptObj in draft.scriptObjects) {
                        if (scriptObj is NightDraftTag) {
                            if (_tagHash.ContainsKey(((NightDraftTag)scriptObj).tag)) {
                                Debug.LogError("More than one tag found with name '" + ((NightDraftTag)scriptObj).tag + "!'");
                            } else {
                                _tagHash.Add(((NightDraftTag)scriptObj).tag, (NightDraftTag)scriptObj);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keyed by the exact node type given to RegisterNodeTypeFunction; RunNode falls back to
        /// assignable base types when there is no exact match.
        /// </summary>
        Dictionary<System.Type, Action<NightDraftObject>> _nodeFunctions = new Dictionary<System.Type, Action<NightDraftObject>>();

        Dictionary<string, NightDraftTag> _tagHash = new Dictionary<string, NightDraftTag>();

        /// <summary>
        /// Returns null for unknown tag names instead of throwing.
        /// </summary>
        protected NightDraftTag GetTagObject(string tagName) {
            if (_tagHash.ContainsKey(tagName)) {
                return _tagHash[tagName];
            } else {
                return null;
            }
        }

        public NightDraft draft { get { return _draft; } }

        public NightDraftDirector director { get { return _director; } }

        public void RegisterForCallback(int id, Action callback) {
            _onObjectFiredEvents.Add(new OnObjectFiredCallback(id, callback));
        }

        /// <summary>
        /// Enumerating a Stack goes from top to bottom, so pushing in that order puts the
        /// root-level node's id on top of the copy. Enumerating the copy yields ids root first, the
        /// order _RunFromState pushes them in.
        /// </summary>
        public Stack<int> ndIDStack {
            get {
                var stack = new Stack<int>();

                foreach (var item in _currentStack) {
                    stack.Push(item.Value.id);
                }

                return stack;
            }
        }


        /// <summary>
        /// Starts the walk and returns at once; OnReachedEnd marks when it finishes.
        /// </summary>
        public void Run(SceneContext context = null) {
            AsyncHelper.StartCoroutine(_Run(context));
        }

        public void RunFromState(SceneContext context = null, List< int > state = null) {
            AsyncHelper.StartCoroutine(_RunFromState(context, state));
        }


        /// <summary>
        /// Handlers call this to make the walk wait on their coroutine before moving past the
        /// current node.
        /// </summary>
        protected void RunCoroutine(Coroutine coroutine) {
            _currentCoroutine = coroutine;
        }

        public IEnumerator _Run(SceneContext context) {
            // An empty draft pushes null, so the loop never runs and OnReachedEnd fires straight
            // away.
            _currentStack.Push( draft.scriptObjects.Count > 0 ? draft.scriptObjects.First : null );

            // Each pass runs one node; the loop stops once the stack is empty or its top is null.
            while (_topNode != null) {
                yield return AsyncHelper.StartCoroutine(_RunAndWaitRecursive(_topNode, context));
            }

            OnReachedEnd();
        }


        /// <summary>
        /// Rebuilds the stack from saved ids, bottom first, replays the director state up to the
        /// saved root node, then continues the walk from the saved top node.
        /// </summary>
        public IEnumerator _RunFromState(SceneContext context, List< int > state) {
            bool invalid = false;

            if (state != null && state.Count > 0) {
                foreach (int id in state) {
                    // Each id is looked up across the whole tree, so a saved path can point into
                    // nested children.
                    var nextNode = draft.GetObjectForID(id);

                    if (nextNode != null) {
                        _currentStack.Push(nextNode);
                    } else {
                        Debug.LogWarning("Could not find node '" + id + "' which was in the load state!");

                        // Any unknown id throws away the partial stack and restarts from the first
                        // root object, skipping the director replay.
                        _currentStack.Clear();
                        _currentStack.Push( draft.scriptObjects.Count > 0 ? draft.scriptObjects.First : null );

                        invalid = true;

                        break;
                    }
                }
            } else {
                // No saved state counts as a fresh start from the first root object, without a
                // director replay.
                invalid = true;
                _currentStack.Push( draft.scriptObjects.Count > 0 ? draft.scriptObjects.First : null );
            }

            if (!invalid) {
                // state[0] is the bottom of the rebuilt stack, which RunDirectorFromStartToNode
                // requires to be a root object.
                yield return AsyncHelper.StartCoroutine( RunDirectorFromStartToNode( draft.GetObjectForID(state[0]).Value, context ) );
            }

            // Waits one frame between the replay and the first node.
            yield return null;

            while (_topNode != null) {
                yield return AsyncHelper.StartCoroutine(_RunAndWaitRecursive(_topNode, context));
            }

            OnReachedEnd();
        }

        /// <summary>
        /// Walks the tree from the first root object to obj without running node handlers,
        /// gathering director commands that carry DirectorEssentialAttribute. Then it runs the last
        /// command gathered for each tag, so the scene's camera, music and other essential state
        /// match the resume point.
        /// </summary>
        IEnumerator RunDirectorFromStartToNode(NightDraftObject obj, SceneContext context) {
            Debug.LogWarning("Resuming director");

            // Only root objects can serve as the target, because the walk never enters the
            // children of nodes other than If and Choice.
            if (!draft.scriptObjects.Contains(obj)) {
                Debug.LogError("Tried to resume a director from a night draft object that is not in the root list.");
                yield break;
            }

            Stack<LinkedListNode<NightDraftObject>> currentStack = new Stack<LinkedListNode<NightDraftObject>>();

            currentStack.Push( draft.scriptObjects.Count > 0 ? draft.scriptObjects.First : null );

            // Keyed by tag, so a later node's command replaces an earlier one. If node 3 sets shot
            // A and node 7 sets shot B, resuming at node 9 runs only B.
            Dictionary<string, ScriptCommand> commandsToRun = new Dictionary<string, ScriptCommand>();

            while (currentStack.Count > 0 && currentStack.Peek() != null) {
                var entry = GetDirectorNodesForObject(currentStack.Peek().Value);

                if (entry != null) {
                    foreach (var cmd in entry.scriptCommands) {
                        var essentialAttr = cmd.GetAttribute<DirectorEssentialAttribute>();

                        if (essentialAttr != null) {
                            commandsToRun[essentialAttr.tag] = cmd;
                        }
                    }
                }

                // The break comes after collection, so the target's own essential commands are
                // included.
                if (currentStack.Peek().Value == obj) {
                    break;
                }

                bool pushedSpecial = false;

                // Enters the children of the first IfElse branch that evaluates true, which is the
                // same choice PushIfObject makes during live play.
                if (currentStack.Peek().Value is NightDraftIf) {
                    foreach (NightDraftObject node in currentStack.Peek().Value.children) {
                        if (node is NightDraftIfElse) {
                            if ((node as NightDraftIfElse).Evaluate()) {
                                if (node.children.First != null) {
                                    currentStack.Push( node.children.First );
                                    pushedSpecial = true;
                                }

                                break;
                            }
                        }
                    }
                }

                // Follows the option recorded for this choice node in this draft; the option may
                // sit directly under the choice or inside an IfElse group.
                if (currentStack.Peek().Value is NightDraftChoice) {
                    foreach (NightDraftObject node in currentStack.Peek().Value.children) {
                        if (node is NightDraftChoiceOption) {
                            if (node.id == RalraniaGameInstance.current.GetChoiceRecord(draft.name, currentStack.Peek().Value.id)) {
                                if (node.children.First != null) {
                                    currentStack.Push( node.children.First );
                                    pushedSpecial = true;
                                }

                                break;
                            }
                        } else if (node is NightDraftIfElse) {
                            foreach (NightDraftObject subNode in node.children) {
                                if (subNode is NightDraftChoiceOption) {
                                    if (subNode.id == RalraniaGameInstance.current.GetChoiceRecord(draft.name, currentStack.Peek().Value.id)) {
                                        if (subNode.children.First != null) {
                                            currentStack.Push( subNode.children.First );
                                            pushedSpecial = true;
                                        }

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The same advance rule as the live walk: the next sibling, or else climb until
                // some entry has a next sibling and replace it with that sibling. If the climb
                // empties the stack, the loop ends and the gathered commands still run.
                if (!pushedSpecial) {
                    if (currentStack.Peek().Next == null) {
                        currentStack.Pop();

                        // Climbs out of every parent that is also last in its own list.
                        while (currentStack.Count > 0 && currentStack.Peek().Next == null) {
                            currentStack.Pop();
                        }

                        if (currentStack.Count > 0) {
                            currentStack.Push( currentStack.Pop().Next );
                        }
                    } else {
                        currentStack.Push( currentStack.Pop().Next );
                    }
                }
            }

            // Shot, then shot properties, then music run first and in that order, each waited on
            // before the next.
            if (commandsToRun.ContainsKey("shot")) {
                yield return AsyncHelper.StartCoroutine( commandsToRun["shot"].ExecuteOverTime(context, new ScriptThreadMetaData(null)) );
                commandsToRun.Remove("shot");
            }

            if (commandsToRun.ContainsKey("shotproperties")) {
                yield return AsyncHelper.StartCoroutine( commandsToRun["shotproperties"].ExecuteOverTime(context, new ScriptThreadMetaData(null)) );
                commandsToRun.Remove("shotproperties");
            }

            if (commandsToRun.ContainsKey("music")) {
                yield return AsyncHelper.StartCoroutine( commandsToRun["music"].ExecuteOverTime(context, new ScriptThreadMetaData(null)) );
                commandsToRun.Remove("music");
            }

            // The remaining commands run one after another, in the dictionary's enumeration order.
            foreach (var key in commandsToRun.Keys) {
                var cmd = commandsToRun[key];

                yield return AsyncHelper.StartCoroutine( cmd.ExecuteOverTime(context, new ScriptThreadMetaData(null)) );
            }

            yield break;
        }

        /// <summary>
        /// Runs one node: director functions first, then the registered handler, then any coroutine
        /// the handler set, then the advance to the next node.
        /// </summary>
        IEnumerator _RunAndWaitRecursive(LinkedListNode<NightDraftObject> node, SceneContext context) {
            // Yields the director coroutine, or null (a single frame) when there is no director or
            // starting it threw.
            yield return RunDirectorForNode(node.Value, context);

            RunNode(node.Value);

            if (_currentCoroutine != null) {
                yield return _currentCoroutine;
            }

            // Checks membership rather than the top because GoToObject or GoToTag replace the
            // whole stack, so the walk has to go on from there unchanged.
            if (!_currentStack.Contains(node)) { // node was cleared when derived class ended execution.
                yield break;
            }

            // When the handler pushed children, the top is now the first child, so nothing is
            // advanced and the children run next while the parent waits beneath them.
            if (_topNode == node) { // Node is still top node.
                if (node.Next != null) {
                    _currentStack.Pop();
                    _currentStack.Push(node.Next);
                } else {
                    _currentStack.Pop();

                    // Pops finished parents until one has a next sibling, then swaps it for that
                    // sibling so the parent itself never runs twice.
                    while (_topNode != null) {
                        var next = _topNode.Next;

                        if (next == null) {
                            _currentStack.Pop();
                        } else {
                            _currentStack.Pop();

                            _currentStack.Push(next);

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hook for subclasses; it also runs after End has cleared the stack.
        /// </summary>
        protected virtual void OnReachedEnd() {

        }

        /// <summary>
        /// Children run before the parent's next sibling; a node without children pushes nothing,
        /// so the walk just moves on.
        /// </summary>
        protected void PushChildrenOf(NightDraftObject obj) {
            if (obj.children.Count > 0) {
                _currentStack.Push( obj.children.First );
            }
        }

        /// <summary>
        /// Find searches only the root list, so a nested object leaves null on the stack and the
        /// run ends.
        /// </summary>
        protected void GoToObject(NightDraftObject goToObj) {
            _currentStack.Clear();

            _currentStack.Push( draft.scriptObjects.Find( goToObj ) );

            if (_topNode == null) {
                Debug.LogWarning("NightDraft: could not find object: " + goToObj.ToString());
            }
        }

        /// <summary>
        /// Resolves the name through the root-level tag table and jumps there, or logs a warning
        /// and leaves the stack untouched.
        /// </summary>
        protected void GoToTag(string tag) {
            var nextObj = GetTagObject(tag);

            if (nextObj != null) {
                GoToTag( GetTagObject(tag) );
            } else {
                Debug.LogWarning("NightDraft: could not find tag: " + tag);
            }
        }

        /// <summary>
        /// Replaces the whole stack, so every enclosing parent is dropped and play continues from
        /// the tag's place in the root list.
        /// </summary>
        protected void GoToTag(NightDraftTag goToObj) {
            if (goToObj != null) {
                _currentStack.Clear();

                _currentStack.Push( draft.scriptObjects.Find( goToObj ) );

                if (_topNode == null) {
                    Debug.LogWarning("NightDraft: could not find tag: " + goToObj.tag);
                }
            } else {
                Debug.LogError("Passed a null goToObj!");
            }
        }

        /// <summary>
        /// Clearing the stack makes _RunAndWaitRecursive stop and ends the run loop, so
        /// OnReachedEnd fires after _onEnd.
        /// </summary>
        protected void End(NightDraftEndpoint endpoint) {
            _currentStack.Clear();

            _onEnd.Invoke( endpoint.name );
        }

        /// <summary>
        /// Null without a director; otherwise whatever the director has registered for this node's
        /// id.
        /// </summary>
        private NightDraftDirector.EventEntry GetDirectorNodesForObject(NightDraftObject obj) {
            if (_director == null) {
                return null;
            }

            return _director.GetFunctionsForNode(obj.id);
        }

        /// <summary>
        /// The catch covers only exceptions thrown while starting the director coroutine; a failure
        /// logs and falls back to a one-frame null.
        /// </summary>
        private Coroutine RunDirectorForNode(NightDraftObject obj, SceneContext context) {
            
            if (_director != null) {
                try {
                    return AsyncHelper.StartCoroutine<Coroutine>(_director.ExecuteFunctionsForNode(obj.id, context));
                } catch (Exception e) {
                    Debug.LogError("Error running NightDraftDirector node! Node ID: "
                        + obj.id + " Node type: " + obj.GetType() + " Player type: " + this.GetType()
                        + "\n" + e.Message + "\n" + e.StackTrace);
                }
            }

            return null;
        }

        /// <summary>
        /// An exact type match runs a single handler. Otherwise every registered base type that
        /// fits runs, in dictionary order, and with no match at all the node simply passes.
        /// </summary>
        private void RunNode(NightDraftObject obj) {
            try {

                if (_nodeFunctions.ContainsKey(obj.GetType())) {
                    _nodeFunctions[obj.GetType()].Invoke(obj);
                } else {
                    foreach (var typeKey in _nodeFunctions.Keys) {

                        if (typeKey.IsAssignableFrom(obj.GetType())) {
                            _nodeFunctions[typeKey].Invoke(obj);
                        }
                    }
                }
            } catch (Exception e) {
                Debug.LogError("Error running NightDraft node! Node ID: "
                    + obj.id + " Node type: " + obj.GetType() + " Player type: " + this.GetType()
                    + "\n" + e.Message + "\n" + e.StackTrace);

                // Dropping the coroutine keeps the walk from waiting on work the failed handler
                // may have started.
                _currentCoroutine = null;
            }
        }

        /// <summary>
        /// Enters the first IfElse child that evaluates true. When none does, nothing is pushed and
        /// the If node is followed by its next sibling.
        /// </summary>
        protected void PushIfObject(NightDraftIf ifObject) {
            foreach (NightDraftObject node in ifObject.children) {
                if (node is NightDraftIfElse) {
                    if ((node as NightDraftIfElse).Evaluate()) {
                        PushChildrenOf(node);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The lambda casts to T, so the handler gets a typed node; registering the same T twice
        /// throws from Dictionary.Add.
        /// </summary>
        protected void RegisterNodeTypeFunction<T>(Action<T> onNodeCalled) where T : NightDraftObject {
            _nodeFunctions.Add(typeof(T), (NightDraftObject ndo) => {
                onNodeCalled((T)ndo);
            });
        }
    }
}
