/*
 * Base for draft entries: each gets a random nine-digit ID and a reference to its owning draft,
 * and subclasses override the virtual members to supply children, drawing, text output and editor
 * callbacks. The base returns no children, so GetChildForID finds something only in subclasses
 * that return a real list. AddChildAfter and RemoveChild only set the parent link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.NightDraft
{
    [Serializable]
    public class NightDraftObject
    {
        protected NightDraft _draftRef;
        [SerializeField] int _id = -1;

        public NightDraftObject parent { get; set; }

        static System.Random _idGen;
        static NightDraftObject()
        {
            // All instances share one generator, seeded once when the type is first used.
            _idGen = new System.Random(DateTime.Now.Millisecond * DateTime.Now.Second * DateTime.Now.Minute);
        }

        public NightDraftObject (NightDraft draftRef)
        {
            _draftRef = draftRef;
            // _id is -1 at this point, so the check always passes and every construction draws a
            // new ID.
            if (_id <= 0)
            {
                _id = ReassignID();
            }
        }

        public virtual string firstSubitemPrefix { get { return string.Empty; } }

        public virtual LinkedList<NightDraftObject> children { get { return new LinkedList<NightDraftObject>(); } }

        public virtual bool allowAddChildren { get { return false; } }

        public virtual List<string> allowedChildren { get { return null; } }

        public virtual bool isEmpty { get { return false; } }

        public int id { get { return _id; } }

        private int ReassignID()
        {
            // IDs range from 100000000 to 999999998, because the upper bound of Next is exclusive;
            // they are not checked for duplicates.
            _id = _idGen.Next(100000000, 999999999);
            return _id;
        }

        /// <summary>
        /// Depth-first search that returns the node from the list of the match's direct parent. It
        /// reads children again for Find, so a subclass must return the same list each time.
        /// </summary>
        public LinkedListNode<NightDraftObject> GetChildForID (int id)
        {
            foreach (NightDraftObject obj in children)
            {
                if (obj.id == id)
                {
                    return children.Find(obj);
                }
                else if (obj.children.Count > 0)
                {
                    LinkedListNode<NightDraftObject> childResult = obj.GetChildForID(id);
                    if (childResult != null)
                    {
                        return childResult;
                    }
                }
            }

            return null;
        }

        public virtual void Init(NightDraft draftRef)
        {
            // Only an object without a draft takes the new one and passes it down; an already-set
            // draft stops the descent.
            if (_draftRef == null)
            {
                _draftRef = draftRef;
                foreach (NightDraftObject subObject in children)
                {
                    subObject.Init(_draftRef);
                }
            }
        }

        public virtual void AddChildAfter(NightDraftObject afterObject, NightDraftObject child)
        {
            child.parent = this;
        }

        public virtual void RemoveChild (NightDraftObject child)
        {
            child.parent = null;
        }

        public virtual void Draw(bool offscreen)
        {
            GUILayout.Label("(unsupported)");
        }

        public virtual void DrawAfterChildren()
        {

        }

        public virtual void OnAdded()
        {

        }

        public virtual void OnRemoved()
        {

        }

        public virtual void OnTab() { }
        public virtual void OnEnter() { }
        public virtual void OnSelected() { }

    }
}
