// Stand-in for Unity's UnityAction and UnityEvent (UnityEngine.Events): runtime listeners called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners are runtime-only: not serialized and not copied by Instantiate, as in Unity.
    // Listeners added or removed during Invoke take effect on the next Invoke.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> _calls;
        List<UnityAction> Calls => _calls ??= new List<UnityAction>();

        public void AddListener(UnityAction call) { Calls.Add(call); }
        public void RemoveListener(UnityAction call) { Calls.Remove(call); }
        public void RemoveAllListeners() { Calls.Clear(); }
        public void Invoke() { foreach (var call in Calls.ToArray()) call(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> _calls;
        List<UnityAction<T0>> Calls => _calls ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Calls.Remove(call); }
        public void RemoveAllListeners() { Calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (var call in Calls.ToArray()) call(arg0); }
    }
}
