/*
 * Steam session that hands the game instance and user to GameSession.
 */
using UnityEngine;

namespace VelveZo.Core.GameInstancing.Steam
{
	public class SteamGameSession : GameSession<SteamGameUser>
	{
		#region Class methods
		public SteamGameSession(GameInstance gameInst, SteamGameUser u) : base(gameInst, u, null)
		{
		}
		#endregion
		
	}
}
