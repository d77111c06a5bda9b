/*
 * Runs Steam sessions. Init calls back synchronously, and BeginSession creates a session for the
 * Steam ID that SteamUser reports. Saves go through a Steam remote-storage interface named after
 * the profile.
 */
using UnityEngine;
using VelveZo.Core.GameInstancing;
using Steamworks;
using VelveZo.Save;
using VelveZo.Save.Steam;

namespace VelveZo.Core.GameInstancing.Steam
{
	public class SteamGameSessionManager : GameSessionManager<SteamGameSession, SteamGameUser>
	{
		#region Class Methods
		public SteamGameSessionManager()
		{
		}

		public override void Init(System.Action callback)
		{
			callback.Invoke();
		}
		#endregion



		public override void Update ()
		{
		}
		
		public override void BeginSession (GameInstance inst)
		{
			// Any previous session is replaced, and a new user object is built for each call.
			_currentSession = new SteamGameSession(inst, new SteamGameUser(SteamUser.GetSteamID()));
		}
		
		public override void EndSession ()
		{

		}

		/// <summary>
		/// The profile name becomes the remote file name used by SteamSaveAsyncInterface.
		/// </summary>
		public override SaveAsyncInterface CreateSaveInterface (string profileName)
		{
			return new SteamSaveAsyncInterface(_currentPrimaryGameUser, profileName);
		}
	}
}
