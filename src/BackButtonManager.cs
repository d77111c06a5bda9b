/*
 * Keeps a stack of back-button handlers, each tagged with the Unity object that registered it. On
 * any frame where Escape goes down (Unity also reports the Android back button as Escape), it runs
 * the handler on top of the stack or, when the stack is empty, DefaultBackAction. Handlers are
 * pushed as screens open and popped or removed by owner as they close. Running a handler does not
 * pop it, so the handler or its owner must take the entry off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BackButtonManager : MonoBehaviour
{
    private static BackButtonManager _instance;
    private List<BackButtonListener> _listenerStack = new List<BackButtonListener>();

    /// <summary>
    /// This action is called if the stack is empty
    /// </summary>
    public Action DefaultBackAction;

    public static BackButtonManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // An existing manager in the scene is preferred, and a new GameObject is created
                // only when none is found, so Instance does not return null.
                _instance = FindObjectOfType<BackButtonManager>();
            }
            if (_instance == null)
            {
                var go = new GameObject("Back Button Manager");
                _instance = go.AddComponent<BackButtonManager>();
            }
            return _instance;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (HasAction)
            {
                // Only the topmost handler runs; entries beneath it wait until it is popped or
                // removed.
                CurrentAction();
            }
            else if (DefaultBackAction != null)
            {
                DefaultBackAction();
            }
        }
    }

    /// <summary>
    /// Wash away the stack
    /// </summary>
    public void ClearAllActions()
    {
        _listenerStack.Clear();
    }

    /// <summary>
    /// Push an action on to the listener stack
    /// </summary>
    public void PushAction(UnityEngine.Object reference, Action action)
    {
        _listenerStack.Add(new BackButtonListener(reference, action));
    }

    /// <summary>
    /// Pop off the stack
    /// </summary>
    public void PopAction()
    {
        if (_listenerStack.Count > 0)
        {
            _listenerStack.RemoveAt(_listenerStack.Count - 1);
        }
    }

    /// <summary>
    /// Remove from the stack by object reference
    /// </summary>
    public void RemoveAction(UnityEngine.Object reference)
    {
        // Only the first entry with this reference is removed, from wherever it sits in the stack;
        // if the same owner pushed several actions, the others stay.
        var item = _listenerStack.Where(x => x.ObjectReference == reference).FirstOrDefault();
        if (item != null)
        {
            _listenerStack.Remove(item);
        }
    }

    private bool HasAction
    {
        get
        {
            return _listenerStack.Count > 0;
        }
    }

    private Action CurrentAction
    {
        get
        {
            Action action = null;
            if (_listenerStack.Count > 0)
            {
                action = _listenerStack[_listenerStack.Count - 1].BackAction;
            }
            return action;
        }
    }

    /// <summary>
    /// The static reference is cleared only when it points at this object, so destroying a second
    /// manager leaves the registered one in place.
    /// </summary>
    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public class BackButtonListener
    {
        public UnityEngine.Object ObjectReference;
        public Action BackAction;

        public BackButtonListener(UnityEngine.Object objectReference, Action action)
        {
            this.ObjectReference = objectReference;
            this.BackAction = action;
        }
    }

}
