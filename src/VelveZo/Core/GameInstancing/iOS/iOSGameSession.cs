/*
 * Session type for iOS that passes the game instance and user to the generic base session, with
 * null as the third argument.
 */
namespace VelveZo.Core.GameInstancing.iOS
{
	using UnityEngine;

	public class iOSGameSession : GameSession<iOSGameUser>
	{
		public iOSGameSession(GameInstance gameInst, iOSGameUser u)
			:base(gameInst, u, null)
		{

		}
	}
}
