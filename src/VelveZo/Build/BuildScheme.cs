using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Build
{
	/// <summary>
	/// Base of the per-platform build settings assets.
	/// </summary>
	public abstract class BuildScheme : ScriptableObject
	{
		/// <summary>
		/// Scripting defines this scheme builds with.
		/// </summary>
		public List<string> customDefines = new List<string>();
	}
}
