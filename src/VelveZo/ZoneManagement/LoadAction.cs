/*
 * Base load step whose Execute coroutine does nothing; parallel steps are started without being
 * waited for.
 */
using UnityEngine;
using System.Collections;

namespace VelveZo.ZoneManagement {
	[CreateAssetMenu(menuName = "VelveZo/Load Action")]
	public class LoadAction : ScriptableObject {
		public bool parallel = false;
		public virtual IEnumerator Execute() { yield break; }
	}
}
