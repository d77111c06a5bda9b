using System;
using System.Collections.Generic;
using UnityEngine;
using VelveZo.Core;

namespace VelveZo.NightDraft
{
    /// <summary>
    /// An entry that holds its own list of entries (a choice, an option, an if and its branches).
    /// JsonUtility does not write a LinkedList, so the children are saved as typed JSON strings,
    /// the way NightDraft saves its root list.
    /// </summary>
    [Serializable]
    public abstract class NightDraftContainer : NightDraftObject, ISerializationCallbackReceiver
    {
        [NonSerialized] LinkedList<NightDraftObject> _children = new LinkedList<NightDraftObject>();
        [SerializeField, HideInInspector] List<string> _serializedChildren = new List<string>();

        protected NightDraftContainer(NightDraft draft) : base(draft) { }

        public override LinkedList<NightDraftObject> children { get { return _children; } }

        public void OnBeforeSerialize()
        {
            List<string> newList = new List<string>();
            foreach (NightDraftObject o in _children)
                newList.Add(JsonUtilityExtension.SerializeWithType(o));
            _serializedChildren = newList;
        }

        public void OnAfterDeserialize()
        {
            _children = new LinkedList<NightDraftObject>();
            foreach (string s in _serializedChildren)
            {
                NightDraftObject o = (NightDraftObject)JsonUtilityExtension.DeserializeWithType(s);
                if (o != null)
                {
                    o.parent = this;
                    _children.AddLast(o);
                }
            }
        }
    }
}
