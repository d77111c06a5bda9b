using UnityEngine;
using VelveZo.Core.GameInstancing;
using Steamworks;

namespace VelveZo.Core.GameInstancing.Steam
{
	public class SteamGameSessionManager : GameSessionManager<SteamGameSession, SteamGameUser>
	{
		#region Class Methods
		public SteamGameSessionManager()
		{
		}

		/// <summary>
		/// Steam needs no startup step here, so the callback runs at once.
		/// </summary>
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
			// The session starts with no user attached.
			_currentSession = new SteamGameSession(inst, null);
		}
		
		public override void EndSession ()
		{

		}
	}
}
