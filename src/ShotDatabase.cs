/*
 * Shot-specific types: a serializable resource for shots, and the database entry that refers to a
 * shot both through that resource and through a direct prefab reference.
 */
using UnityEngine;
using VelveZo.Core;
using VelveZo.Core.Database;
using System;

#region ShotResource

[System.Serializable]
public class RalraniaShotResource: SerializedResource<RalraniaShot>{
}
#endregion

[System.Serializable]
public class RalraniaShotEntry : DatabaseEntry {
	public RalraniaShotResource shotReference;
	public RalraniaShot shotPrefab;
}
