/*
 * A Unity asset holding one editable RalraniaMainSaveData instance, which registers itself with
 * UniqueNameTracker under the "DebugSaveProfile" category, keyed by its asset name as returned by
 * uniqueName.
 */
using UnityEngine;
using VelveZo.Save;
using VelveZo.JalriRix;

namespace VelveZo.Save
{
	[CreateAssetMenu(menuName="Ralrania/Debug Save")]
	public class DebugSaveProfile : ScriptableObject, IUniquelyNamedObject
	{
		public RalraniaMainSaveData data = new RalraniaMainSaveData();
		public const string ACTIVE_DEBUG_SAVE_PREFSTRING = "NT_ActiveDebugProfile";

		#region IUniquelyNamedObject Implementation
		public string uniqueName
		{
			get { return name; }
		}

		public void Register()
		{
			UniqueNameTracker.RegisterObject<DebugSaveProfile>("DebugSaveProfile", this);
		}
		#endregion

		public static DebugSaveProfile GetActiveDebugSaveProfile()
		{
			return null;
		}
	}
}
