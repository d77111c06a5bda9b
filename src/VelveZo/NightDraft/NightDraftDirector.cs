using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelveZo.Core;
using VelveZo.JalriRix;

namespace VelveZo.NightDraft
{
    /// <summary>
    /// Script commands attached to the nodes of a draft, run just before each node plays: shots,
    /// lighting and music that go with the lines.
    /// </summary>
    [CreateAssetMenu(menuName = "VelveZo/Night Draft Director")]
    public class NightDraftDirector : ScriptableObject
    {
        [Serializable]
        public class EventEntry
        {
            public int                  nodeID              = -1;
            public List<ScriptCommand>  scriptCommands      = new List<ScriptCommand>();
        }

        /// <summary>
        /// The draft this director was made for; it replaces the draft handed to a player.
        /// </summary>
        public NightDraft               draftLink;
        /// <summary>
        /// The top layer of the context its commands run with.
        /// </summary>
        public SceneContext             localContext        = new SceneContext();
        [HideInInspector]
        public List<SceneObjectSlot>    _objectSlots        = new List<SceneObjectSlot>();

        [SerializeField]
        List<EventEntry>                _entries            = new List<EventEntry>();

        /// <summary>
        /// Null when no command is attached to the node.
        /// </summary>
        public EventEntry GetFunctionsForNode(int nodeId)
        {
            return _entries.Find(e => e.nodeID == nodeId);
        }

        /// <summary>
        /// Runs the node's commands in order, waiting on those marked to be waited for. The
        /// coroutine ends at once for a node with no commands.
        /// </summary>
        public Coroutine ExecuteFunctionsForNode(int nodeId, SceneContext context)
        {
            return AsyncHelper.StartCoroutine(_ExecuteFunctionsForNode(GetFunctionsForNode(nodeId), context));
        }

        IEnumerator _ExecuteFunctionsForNode(EventEntry entry, SceneContext context)
        {
            if (entry == null)
                yield break;

            foreach (ScriptCommand cmd in entry.scriptCommands)
            {
                Coroutine cr = AsyncHelper.StartCoroutine(cmd.ExecuteOverTime(context, new ScriptThreadMetaData(null)));
                if (cmd.waitForCompletion)
                    yield return cr;
            }
        }
    }
}
