/*
 * Manages iOS game sessions through the Steamworks user. Init finishes at once, each BeginSession
 * replaces the current session with one for the logged-in Steam ID, and save interfaces are built
 * for the primary user.
 */
namespace VelveZo.Core.GameInstancing.iOS
{
	using System;
	using UnityEngine;
	using Steamworks;
	using VelveZo.Save;
	using VelveZo.Save.iOS;

	public class iOSGameSessionManager : GameSessionManager<iOSGameSession, iOSGameUser>
	{
		public iOSGameSessionManager()
		{
		}

		public override void Init(Action callback)
		{
			// Calls back synchronously, so the caller's continuation runs before Init returns.
			callback();
		}

		public override void Update()
		{
		}

		public override void BeginSession(GameInstance inst)
		{
			_currentSession = new iOSGameSession(inst, new iOSGameUser(SteamUser.GetSteamID()));
		}

		public override void EndSession()
		{
		}

		public override SaveAsyncInterface CreateSaveInterface(string profileName)
		{
			// Each profile name maps to its own remote file through the returned interface.
			return new iOSSaveAsyncInterface(_currentPrimaryGameUser, profileName);
		}
	}
}
