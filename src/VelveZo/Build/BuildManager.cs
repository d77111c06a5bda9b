/*
 * Reports what build the game runs as: the application's version, plus the name and scripting
 * defines of the build scheme asset set on this singleton asset.
 */
using System.Collections.Generic;
using UnityEngine;
using VelveZo.Core;

namespace VelveZo.Build
{
	/// <summary>
	/// Knows the build scheme the game was built with. Loaded from Resources/SingletonAssets/BuildManager.
	/// </summary>
	public class BuildManager : SingletonAsset
	{
		private static BuildManager _main;
		public static BuildManager main { get { return getMain<BuildManager>(ref _main); } }

		/// <summary>
		/// May be left unset; schemeName then gives an empty string and customDefines an empty
		/// list, never null.
		/// </summary>
		[SerializeField] private BuildScheme _activeScheme;

		public string fullVersionName { get { return Application.version; } }
		public string schemeName { get { return _activeScheme == null ? string.Empty : _activeScheme.name; } }
		public IEnumerable<string> customDefines { get { return _activeScheme == null ? new List<string>() : _activeScheme.customDefines; } }
	}
}
