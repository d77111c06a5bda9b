/*
 * Asset with four ordered lists of load actions, one per transition stage. Each stage runs as its
 * own coroutine through AsyncHelper, so ZoneLoader can yield on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelveZo.Core;

namespace VelveZo.ZoneManagement {
	[CreateAssetMenu(menuName = "VelveZo/Zone Transition")]
	public class ZoneTransitionSequence : ScriptableObject {
		public Object transitionScene;
		public List<LoadAction> preloadActions = new List<LoadAction>();
		public List<LoadAction> criticalLoadActions = new List<LoadAction>();
		public List<LoadAction> finishLoadActions = new List<LoadAction>();
		public List<LoadAction> postloadActions = new List<LoadAction>();

		/// <summary>
		/// Waits for each non-parallel action before starting the next; parallel ones are only
		/// started, so the stage can finish while they still run, e.g. [A parallel, B] finishes
		/// when B does.
		/// </summary>
		private IEnumerator ExecuteActionList(List<LoadAction> actions) {
			foreach(LoadAction action in actions) {
				if(action.parallel) {
					AsyncHelper.StartCoroutine(action.Execute());
				} else {
					yield return AsyncHelper.StartCoroutine(action.Execute());
				}
			}
		}

		public Coroutine ExecutePreload() { return AsyncHelper.StartCoroutine(ExecuteActionList(preloadActions)); }

		public Coroutine ExecuteCriticalLoad() { return AsyncHelper.StartCoroutine(ExecuteActionList(criticalLoadActions)); }

		public Coroutine ExecuteFinishLoad() { return AsyncHelper.StartCoroutine(ExecuteActionList(finishLoadActions)); }

		public Coroutine ExecutePostLoad() { return AsyncHelper.StartCoroutine(ExecuteActionList(postloadActions)); }
	}
}
