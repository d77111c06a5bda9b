/*
 * Holds a scripted draft as a ScriptableObject: a linked list of root NightDraftObjects, each with
 * its own children, plus a variable bank, bank dependencies and a dialogue package. Unity
 * serialization goes through ISerializationCallbackReceiver, which mirrors every root object into
 * a typed JSON string before saving and rebuilds the linked list from those strings after loading.
 * Init then hands this draft to each rebuilt root object. The lookup helpers search the root list,
 * and only GetObjectForID reaches into children, through each object's GetChildForID.
 */
using System.Collections.Generic;
using System.Reflection;
using VelveZo.Animation;
using VelveZo.Core;
using VelveZo.NightConsole;
using VelveZo.JalriRix;
using VelveZo.NightUI;
using VelveZo.Variables;
using UnityEngine;
using UnityEngine.Events;


namespace VelveZo.NightDraft
{
    [CreateAssetMenu(menuName="VelveZo/Night Draft")]
    public class NightDraft : ScriptableObject, ISerializationCallbackReceiver {
        /// <summary>
        /// Assigned only through serialization here and read through variableBank.
        /// </summary>
        [SerializeField, HideInInspector] GameVariableBank _variableBank;

        /// <summary>
        /// Searched by GetVariableBankDependency, which matches on each bank's saveKey.
        /// </summary>
        [SerializeField] List<GameVariableBank> _variableBankDependencies;

        [SerializeField] DialoguePackage _dialogPack;
   
        /// <summary>
        /// Only root-level objects live here; nested objects sit in each object's children list.
        /// </summary>
        public LinkedList<NightDraftObject> scriptObjects = new LinkedList<NightDraftObject>();

        /// <summary>
        /// The form in which scriptObjects is actually saved: one typed JSON string per root
        /// object, in list order.
        /// </summary>
        [SerializeField, HideInInspector] List<string> _serializedScriptObjects = new List<string>();

        public GameVariableBank variableBank { get { return _variableBank; } }

        public DialoguePackage dialogPack {
            get {
                if (_dialogPack == null) {
                    // A draft with no package gets an empty one, so new lines have a place to go.
                    _dialogPack = CreateInstance<DialoguePackage>();
                }

                return _dialogPack;
            }
        }

        /// <summary>
        /// True only once a second NightDraftLine turns up among root objects, so zero or one root
        /// line gives false and nested lines are never counted.
        /// </summary>
        bool hasLines {
            get {
                bool passedFirst = false;

                foreach (NightDraftObject obj in scriptObjects) {
                    if (obj is NightDraftLine) {
                        if (passedFirst) {
                            return true;
                        }
                        passedFirst = true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Builds a new list on each call, holding root objects of NightDraftEndpoint or any
        /// subclass, in list order.
        /// </summary>
        public List<NightDraftEndpoint> endpoints {
            get {
                List<NightDraftEndpoint> endpointsFound = new List<NightDraftEndpoint>();

                foreach (NightDraftObject obj in scriptObjects) {
                    if (typeof(NightDraftEndpoint).IsAssignableFrom( obj.GetType() )) {
                        endpointsFound.Add( (NightDraftEndpoint)obj );
                    }
                }

                return endpointsFound;
            }
        }

        /// <summary>
        /// Gives each root object a reference back to this draft; OnAfterDeserialize calls it after
        /// rebuilding the list.
        /// </summary>
        public void Init() {
            foreach (var o in scriptObjects) {
                o.Init(this);
            }
        }

        public void OnBeforeSerialize() {
            // A fresh list is filled and then swapped in, so the stored field never holds a
            // half-built list.
            List<string> newList = new List<string>();

            foreach (var o in scriptObjects) {
                newList.Add( JsonUtilityExtension.SerializeWithType(o) );
            }

            _serializedScriptObjects = newList;
        }

        public void OnAfterDeserialize() {
            var newList = new LinkedList<NightDraftObject>();

            // Each string is turned back into its recorded concrete type, so subclasses survive
            // the round trip.
            foreach (var o in _serializedScriptObjects) {
                var obj = (NightDraftObject)JsonUtilityExtension.DeserializeWithType(o);

                // Entries that fail to deserialize are dropped, and the rest keep their saved
                // order.
                if (obj != null) {
                    newList.AddLast( obj );
                } else {
                    Debug.LogError("Could not deserialize branch object of type: " + o.GetType());
                }
            }

            scriptObjects = newList;

            Init();
        }

        /// <summary>
        /// Linear search that returns the first bank with a matching saveKey, or null when none
        /// matches.
        /// </summary>
        public GameVariableBank GetVariableBankDependency(string saveKey) {
            for (int i = 0; i < _variableBankDependencies.Count; i++) {
                if (_variableBankDependencies[i].saveKey == saveKey) {
                    return _variableBankDependencies[i];
                }
            }

            return null;
        }

        public void TransferLinesToLocal() {
        }

        /// <summary>
        /// Walks the list and, depth first, every object's children, moving each line it finds from
        /// the global pack into the local one.
        /// </summary>
        private void SwapFromGlobalPackRecursive(LinkedList<NightDraftObject> list, DialoguePackage globalPack, DialoguePackage localPackage) {
            foreach (NightDraftObject obj in list) {
                if (obj is NightDraftLine) {
                    NightDraftLine line = obj as NightDraftLine;

                    localPackage.AddLine(line.line);

                    globalPack.RemoveLine(line.line);
                }

                SwapFromGlobalPackRecursive(obj.children, globalPack, localPackage);
            }
        }

        /// <summary>
        /// Returns the root node whose id matches, or else the first hit from a root's
        /// GetChildForID, in root order, and null when nothing matches.
        /// </summary>
        public LinkedListNode<NightDraftObject> GetObjectForID(int id) {
            foreach (var obj in scriptObjects) {
                if (obj.id == id) {
                    // Find hands back the LinkedListNode rather than the object, which callers
                    // need so they can follow Next.
                    return scriptObjects.Find(obj);
                } else {
                    if (obj.children.Count > 0) {
                        var childResult = obj.GetChildForID(id);

                        if (childResult != null) {
                            return childResult;
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Concatenates root objects only, each followed by CRLF; an empty draft yields an empty
        /// string.
        /// </summary>
        public string BuildExportString() {
            string str = string.Empty;

            foreach (var obj in scriptObjects) {
                str += obj.ToString() + "\r\n";
            }

            return str;
        }
    }
}
