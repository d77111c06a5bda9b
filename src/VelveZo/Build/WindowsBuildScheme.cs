using UnityEngine;


namespace VelveZo.Build
{
	/// <summary>
	/// Windows build scheme asset; x64 selects a 64-bit build.
	/// </summary>
	[CreateAssetMenu (menuName="VelveZo/Build Scheme/Windows", order=1000)]
	public class WindowsBuildScheme : BuildScheme 
	{
		/// <summary>
		/// Compile for x64
		/// </summary>
		public bool x64 = true;
	}
}
