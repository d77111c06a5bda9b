/*
 * Keeps named lists of Unity objects per category key on a singleton asset and answers lookups by
 * each object's uniqueName. Categories are only created and filled by
 * UpdateCategoryWithAllAssetsOfType, which replaces a category's list with every loaded object of
 * the given type. The query methods find a category by key, and most of them first drop destroyed
 * entries. Queries on a key that was never updated return null, false or an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using VelveZo.Core;

/// <summary>
/// Tracks objects with unique IDs.
/// </summary>
public class UniqueNameTracker : SingletonAsset {
	private static UniqueNameTracker _main = null;
	private static UniqueNameTracker main {
		// The static field is passed by reference to SingletonAsset.getMain, and every static
		// method reaches the category list through this property.
		get { return SingletonAsset.getMain<UniqueNameTracker>(ref _main); }
	}

	private List<NameTrackerCategory> trackers = new List<NameTrackerCategory>();

	[System.Serializable]
	private class NameTrackerCategory {
		public string categoryID = string.Empty;
		/// <summary>
		/// Every element implements IUniquelyNamedObject, since the list is only filled with T
		/// objects constrained to that interface; the casts in the lookups rely on this.
		/// </summary>
		public List<Object> objectList = new List<Object>();
	}

	public static void FindAllUniquelyNamedObjects() {
	}

	public static void RegisterObject<T>(string categoryKey, T obj) where T : Object, IUniquelyNamedObject {
	}

	public static T GetObjectWithName<T>(string categoryKey, string objectName) where T : Object, IUniquelyNamedObject {
		NameTrackerCategory category = main.trackers.Find(cat => cat.categoryID == categoryKey);
		if(category == null) {
			Debug.Log("No category for " + categoryKey);
			return null;
		}
		// Destroyed Unity objects compare equal to null, so this prunes them before the name
		// search.
		category.objectList.RemoveAll(o => (o == null));
		return category.objectList.Find(o => (o as IUniquelyNamedObject).uniqueName == objectName) as T;
	}

	public static bool IsRegistered<T>(string categoryKey, T obj) where T : Object, IUniquelyNamedObject {
		NameTrackerCategory category = main.trackers.Find(cat => cat.categoryID == categoryKey);
		if(category == null) { return false; }
		return category.objectList.Contains(obj);
	}

	public static bool IsNameDuplicated(string categoryKey, IUniquelyNamedObject obj) {
		NameTrackerCategory category = main.trackers.Find(cat => cat.categoryID == categoryKey);
		if(category == null) { return false; }

		category.objectList.RemoveAll(o => (o == null));
		// The count includes obj itself when it is in the list: obj plus one other object with its
		// name gives 2, true; an unlisted obj with one match gives 1, false.
		List<Object> list = category.objectList.FindAll(o => (o as IUniquelyNamedObject).uniqueName == obj.uniqueName);
		return list.Count > 1;
	}

	public static List<string> GetNamesInCategory(string categoryKey) {
		NameTrackerCategory category = main.trackers.Find(cat => cat.categoryID == categoryKey);
		if(category == null) { return new List<string>(); }
		category.objectList.RemoveAll(o => (o == null));
		return category.objectList.ConvertAll(n => (n as IUniquelyNamedObject).uniqueName);
	}

	public static void UpdateCategoryWithAllAssetsOfType<T>(string categoryKey) where T : Object, IUniquelyNamedObject {
		NameTrackerCategory category = main.trackers.Find(cat => cat.categoryID == categoryKey);

		if(category == null) {
			category = new NameTrackerCategory();
			category.categoryID = categoryKey;
			main.trackers.Add(category);
		}

		category.objectList = new List<Object>(Resources.FindObjectsOfTypeAll<T>());
	}
}
