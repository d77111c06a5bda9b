/*
 * Declares an asset type, created from the editor's asset menu, for an iOS build scheme that adds
 * no settings of its own.
 */
namespace VelveZo.Build
{
	using UnityEngine;

	[CreateAssetMenu(menuName = "VelveZo/Build Scheme/iOS", order = 1000)]
	public class iOSBuildScheme : BuildScheme
	{
	}
}
