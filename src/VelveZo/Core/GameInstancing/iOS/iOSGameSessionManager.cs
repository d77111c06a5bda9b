namespace VelveZo.Core.GameInstancing.iOS
{
	using System;
	using UnityEngine;

	public class iOSGameSessionManager : GameSessionManager<iOSGameSession, iOSGameUser>
	{
		public iOSGameSessionManager()
		{
		}

		/// <summary>
		/// Nothing to set up, so the callback runs before Init returns.
		/// </summary>
		public override void Init(Action callback)
		{
			callback();
		}

		public override void Update()
		{
		}

		public override void BeginSession(GameInstance inst)
		{
			// Sessions always start with no user attached.
			_currentSession = new iOSGameSession(inst, null);
		}

		public override void EndSession()
		{
		}
	}
}
