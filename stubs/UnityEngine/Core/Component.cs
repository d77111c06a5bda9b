// Stand-in for Unity's Component, Behaviour, MonoBehaviour, ScriptableObject, TextAsset and ISerializationCallbackReceiver (UnityEngine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class Component : Object
    {
        internal GameObject _go;
        internal bool _awoken, _onEnabled, _started, _startQueued;

        public GameObject gameObject => _go;
        public Transform transform => _go?.transform;
        public override string name { get => _go?.name; set { if (_go != null) _go.name = value; } }
        public string tag { get => _go.tag; set => _go.tag = value; }
        public bool CompareTag(string tag) => _go.CompareTag(tag);

        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public Component GetComponent(string type) => _go.GetComponent(type);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public Component[] GetComponents(Type type) => _go.GetComponents(type);
        public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => _go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => _go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();

        public void SendMessage(string methodName) => _go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => _go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => _go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => _go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_destroyed || !_awoken || !_go.activeInHierarchy) return;
                if (value) Engine.Enable(this); else Engine.Disable(this);
            }
        }

        public bool isActiveAndEnabled => _onEnabled && !_destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Coroutines.Start(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(c => c.owner == this && c.root == routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(c => c == routine); }
        public void StopCoroutine(string methodName) => Coroutines.Stop(c => c.owner == this && c.methodName == methodName);
        public void StopAllCoroutines() => Coroutines.Stop(c => c.owner == this);

        public void Invoke(string methodName, float time) => Coroutines.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Coroutines.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Coroutines.Invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Coroutines.Invokes.RemoveAll(i => i.owner == this && i.name == methodName);
        public bool IsInvoking() => Coroutines.Invokes.Any(i => i.owner == this);
        public bool IsInvoking(string methodName) => Coroutines.Invokes.Any(i => i.owner == this && i.name == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        internal bool _onEnabled;

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// A name Serial.FindType cannot resolve gives null here without logging; Unity also logs
        /// an error saying no script has that name.
        /// </summary>
        public static ScriptableObject CreateInstance(string className)
        {
            var t = Serial.FindType(className);
            return t == null ? null : CreateInstance(t);
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type.IsAbstract) { Debug.LogError("Instance of " + type.Name + " couldn't be created because the type is abstract."); return null; }
            var so = CreateRaw(type);
            Init(so);
            return so;
        }

        internal static ScriptableObject CreateRaw(Type type) { var so = (ScriptableObject)Activator.CreateInstance(type, true); Serial.FillNulls(so); return so; }
        internal static void Init(ScriptableObject so)
        {
            Engine.Send(so, "Awake");
            if (so._destroyed) return;
            so._onEnabled = true;
            Engine.Send(so, "OnEnable");
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text => Encoding.UTF8.GetString(_bytes);
        public byte[] bytes => _bytes;
        public override string ToString() => text;
    }
}
