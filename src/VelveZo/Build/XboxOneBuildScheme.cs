/*
 * Xbox One build-scheme asset, creatable from the Unity asset menu. It keeps the deploy method and
 * subtarget as plain integers in serialized, hidden fields and exposes them through pass-through
 * properties.
 */
using UnityEngine;
using VelveZo.Build;

namespace VelveZo.Build
{
	[CreateAssetMenu (menuName="VelveZo/Build Scheme/Xbox One", order=1000)]
	public class XboxOneBuildScheme : BuildScheme 
	{
		
		#region variables
		/// <summary>
		/// These are serialized but hidden from the default inspector, so each value persists in
		/// the asset and is read or written through the matching property below.
		/// </summary>
		[SerializeField, HideInInspector]
		int _xboxOneDeployMethod = 0;
		
		[SerializeField, HideInInspector]
		int _xboxOneSubtarget = 0;
		
		[SerializeField, HideInInspector]
		int _xboxOneEncryption = 0;
		
		[HideInInspector]
		public int launchRange = 3;
		#endregion
		
		
		#region methods

		/// <summary>
		/// XBox deployment type
		/// </summary>
		public int xboxOneDeployMethod
		{
			set{ _xboxOneDeployMethod = value;  }
			get{ return _xboxOneDeployMethod; }
		}

		/// <summary>
		/// XBox Target Type
		/// </summary>
		public int xboxOneSubtarget
		{
			set{ _xboxOneSubtarget = value;  }
			get{ return _xboxOneSubtarget; }
		}


		#endregion
	}
}
