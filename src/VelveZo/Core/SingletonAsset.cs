/*
 * Loads and caches one ScriptableObject per type from Resources at SingletonAssets/ followed by
 * the type's short name. A failed load leaves the reference null, so the next call tries again.
 */
using UnityEngine;

namespace VelveZo.Core
{
	public class SingletonAssetMenuFunctions
	{
	}

	public class SingletonAsset : ScriptableObject
	{
		#region Static access code
		protected static T getMain<T>(ref T staticRef) where T : SingletonAsset
		{
			T mainObject = staticRef;

			if (mainObject == null)
			{
				string klassName = typeof(T).Name;
				mainObject = Resources.Load<T>("SingletonAssets/" + klassName);
				staticRef = mainObject;
			}

			return mainObject;
		}
		#endregion
	}
}
