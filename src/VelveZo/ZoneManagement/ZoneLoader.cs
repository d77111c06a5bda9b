/*
 * Switches zones in a coroutine. It waits for the sequence's preload actions, unloads the current
 * zone's scenes and waits for the critical-load actions. It then starts additive loads of the new
 * zone's scenes, runs the finish-load actions, records the zone, runs the post-load actions and
 * calls back with true. The first constructed loader claims the static slot until Release.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using VelveZo.Core;
using System;

namespace VelveZo.ZoneManagement {
	public class ZoneLoader {
		// Static
		private static ZoneLoader _main = null;

		private Zone _currentZone;

		public string currentZone {
			get {
				return _currentZone == null ? "[NONE]" : _currentZone.name;
            }
		}

		public ZoneLoader() {
			Validate();
		}

		private bool Validate() {
			if(_main == null) { _main = this; }
			return _main == this;
		}

		public void Release() {
			if(_main == this) { _main = null; }
		}

		private void AssertValidation() {
		}

		public void TransitionToZone(Zone zone, ZoneTransitionSequence loadSeq, Action<bool> callback) {
			AssertValidation();

			AsyncHelper.StartCoroutine(DoTransition(zone, loadSeq, callback));
		}

		private IEnumerator DoTransition(Zone zone, ZoneTransitionSequence loadSeq, Action<bool> callback) {
			yield return loadSeq.ExecutePreload();
			UnloadCurrent();
			yield return loadSeq.ExecuteCriticalLoad();

			for(int i = 0; i < zone.sceneCount; i++) {
				// Loads are started without waiting, so finish-load actions may run before scenes
				// are ready.
				SceneManager.LoadSceneAsync(zone.sceneNameList[i], LoadSceneMode.Additive);
			}

			yield return loadSeq.ExecuteFinishLoad();
			_currentZone = zone;

			yield return loadSeq.ExecutePostLoad();

			callback.Invoke(true);
		}

		private void UnloadCurrent() {
			AssertValidation();

			if(_currentZone == null) { return; }

			for(int i = 0; i < _currentZone.sceneCount; i++) {
				Scene scene = _currentZone.GetScene(i);
				// Only loaded scenes are unloaded, by build index and without waiting, and the
				// zone is cleared right after.
				if(scene.isLoaded) { SceneManager.UnloadSceneAsync(scene.buildIndex); }
			}

			_currentZone = null;
		}
	}
}
