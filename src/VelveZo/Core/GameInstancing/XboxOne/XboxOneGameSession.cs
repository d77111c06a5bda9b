/*
 * Xbox One session over GameSession; its Update, called each frame by the manager, is empty.
 */
using UnityEngine;

namespace VelveZo.Core.GameInstancing.XboxOne
{
	public class XboxOneGameSession : GameSession<XboxOneGameUser>
	{
		#region Class methods
		public XboxOneGameSession(GameInstance gameInst, XboxOneGameUser u) : base(gameInst, u, null)
		{
		}
		
		public void Update()
		{
		}
		#endregion
	}
}
