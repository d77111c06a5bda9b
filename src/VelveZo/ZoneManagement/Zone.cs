/*
 * Asset listing the scene references that make up one zone. Scene names are read from the
 * referenced objects, with null slots becoming empty strings, and GetScene looks up a scene by
 * that name through SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace VelveZo.ZoneManagement {
	[CreateAssetMenu(menuName = "VelveZo/Zone")]
	public class Zone : ScriptableObject {
		[SceneObjectReference]
		public List<Object> sceneList = new List<Object>();

		public int sceneCount { get { return sceneList.Count; } }
		public string[] sceneNameList {
			get {
				var retVal = new string[sceneCount];
				for(int i = 0; i < sceneCount; i++) {
					retVal[i] = sceneList[i] == null ? string.Empty : sceneList[i].name;
				}

				return retVal;
			}
		}

		public Scene GetScene(int i) {
			return SceneManager.GetSceneByName(sceneList[i].name);
		}
	}
}
