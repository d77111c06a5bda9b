using UnityEngine;

namespace VelveZo.Core
{
	/// <summary>
	/// A table of scene objects that serialized data refers to by id.
	/// </summary>
	public interface ISceneObjectReference
	{
		/// <summary>Returns null for an unknown id.</summary>
		Object GetObjectReference(int id);
		/// <summary>Returns the object's id, or less than 1 when it cannot be referenced.</summary>
		int AddObjectReference(Object obj);
	}
}
