/*
 * A SceneContext holds SceneContextObject entries keyed by slot id, and CompoundSceneContext
 * stacks several contexts so a lookup can fall back from newer layers to the base. Overlay never
 * changes the context it is called on. It builds a new compound that starts with the existing
 * layers and pushes the new one on top. Lookups walk that stack from the top, at index Count-1,
 * down to the base at index 0.
 */
using System;
using System.Collections.Generic;
using VelveZo.Core;
using UnityEngine;

namespace VelveZo.JalriRix {
	public class CompoundSceneContext : SceneContext, System.Collections.IEnumerable
    {
		List<SceneContext> _contextStack = new List<SceneContext>();

		public CompoundSceneContext(SceneContext other) {
			_contextStack.Add(other); //base
		}

		private CompoundSceneContext(List<SceneContext> stack) {
			// Copying the list means that pushing onto the new compound leaves the source
			// compound's stack unchanged.
			_contextStack = new List<SceneContext>(stack); // copy
		}

		/// <summary>
		/// Returns the number of layers (as in: how many hierarchies of compound scene contexts there are).
		/// </summary>
		/// <value>The number of layers.</value>
		public int stackSize {
			get { return _contextStack.Count; }
		}

		public System.Collections.IEnumerator GetEnumerator() {
			return _contextStack.GetEnumerator();
		}

		public void Push(SceneContext context) {
			// Refuses the compound itself and any layer already present, logging an error; a
			// compound argument is flattened by appending its own layers in order.
			if ( !_contextStack.Contains(context) && context != this ) {
				if ( context is CompoundSceneContext ) {
					_contextStack.AddRange(( context as CompoundSceneContext)._contextStack);
				}
				else {
					_contextStack.Add(context);
				}
			}
			else {
				Debug.LogError("Cannot add SceneContext to CompoundSceneContext!");
			}
		}

		public override CompoundSceneContext Overlay(SceneContext other) {
			CompoundSceneContext csc = new CompoundSceneContext(_contextStack);
			csc.Push(other);
			return csc;
		}

        public override SceneContextObject GetContextFor(string id)
        {
            for (int i = _contextStack.Count-1; i >= 0; i--)
            {
                SceneContextObject sco = _contextStack[i].GetContextFor(id);
                if (sco != null)
                {
                    // A higher layer wins only when its entry holds an object, while the base
                    // entry is returned even when its obj is null. Example: a stack of [base with
                    // a = X, top with a = null] returns base's entry.
                    if (sco.obj != null || i == 0)
                    {
                        return sco;
                    }
                }
            }

            return null;
        }

        public SceneContextObject GetLowestLevelContextFor(string id)
        {
            if (_contextStack.Count > 0)
            {
                if (_contextStack[0] is CompoundSceneContext)
                {
                    // Follows index 0 down through nested compounds to the first plain context,
                    // since the public constructor can store a compound as the base.
                    return ((CompoundSceneContext)_contextStack[0]).GetLowestLevelContextFor(id);                 
                }
                else
                {
                    return _contextStack[0].GetContextFor(id);
                }
            }


            return null;
        }

        public bool IsStoredHigherInStack(string id)
        {
            for (int i = _contextStack.Count - 1; i >= 0; i--)
            {
                SceneContextObject sco = _contextStack[i].GetContextFor(id);
                if (sco != null)
                {
                    if (sco.obj != null)
                    {
                        // True when the topmost entry holding an object for this id lies above the
                        // base; entries with a null obj are skipped, and finding no match gives
                        // false.
                        return i > 0;
                    }
                }
            }


            return false;
        }

        public override void SyncCallingPattern(string name, List<SceneObjectSlot> objectSlots) { // we don't want to accidentally actually do this
            Debug.LogError("Tried to call SyncCallingPattern on a CompoundSceneContext, which is illegal and wrong");
        }

        public override void Clear()
        {
            // Empties this compound's own entry list and then the stack, so stackSize becomes 0.
            base.Clear(); // clears this

            _contextStack.Clear(); // clears top
        }

    }

    [Serializable]
	public class SceneContext {
		[HideInInspector]
		[SerializeField]
		public List<SceneContextObject> _contexts = new List<SceneContextObject>();

		[HideInInspector]
		public string name = string.Empty;

		/// <summary>
		/// Overlay a new SceneContext layer on to this existing SceneContext, resulting in a CompoundSceneContext.
		/// </summary>
		/// <returns>The overlay.</returns>
		/// <param name="other">New context.</param>
		public virtual CompoundSceneContext Overlay(SceneContext other) {
			CompoundSceneContext csc = new CompoundSceneContext(this);
			csc.Push(other);
			return csc;
		}
		/// <summary>
		/// Get a specific SceneContextObject for a SceneObjectSlot id.
		/// </summary>
		/// <returns>The context.</returns>
		/// <param name="id">Identifier.</param>
		public virtual SceneContextObject GetContextFor(string id) {
			for ( int i = 0; i < _contexts.Count; i++ ) {
				if ( _contexts[ i ].id == id ) {
					return _contexts[ i ];
				}
			}

			return null;
		}

		public virtual void SyncCallingPattern(string nm, List<SceneObjectSlot> objectSlots) {
			name = nm;
			// Rebuilds the list in the slots' order: a matching id keeps its entry and obj and
			// gets its name refreshed, a new id gets a fresh entry, and ids no longer among the
			// slots are dropped.
			List<SceneContextObject> o = new List<SceneContextObject>();
			for ( int i = 0; i < objectSlots.Count; i++ ) {
				SceneContextObject s = GetContextFor(objectSlots[ i ].id);
				if ( s != null ) {
					o.Add(s);
					s.UpdateDescription(objectSlots[ i ]);
				}
				else {
					o.Add(new SceneContextObject(objectSlots[ i ]));
				}
			}

			_contexts = o;
		}

		public virtual void Clear() {
			_contexts.Clear();
		}
	}
}
