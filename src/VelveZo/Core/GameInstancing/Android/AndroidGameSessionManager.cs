/*
 * Android session types. The session adds nothing to GameSession, and the manager finishes Init at
 * once and does nothing per frame or on end. BeginSession creates a session for the given instance
 * with no user.
 */
using InControl;
using VelveZo.Save;
using VelveZo.Save.Android;
using Steamworks;
using UnityEngine;

namespace VelveZo.Core.GameInstancing.Android
{
    public class AndroidGameSession : GameSession<AndroidGameUser>
    {
        public AndroidGameSession(GameInstance gameInst, AndroidGameUser u) : base(gameInst, u, null)
        {
        }
    }

    /// <summary>
    /// Game session manager for Android
    /// </summary>
    public class AndroidGameSessionManager : GameSessionManager<AndroidGameSession, AndroidGameUser>
    {
        public override void Init(System.Action callback)
        {
            callback.Invoke();
        }

        public override void Update()
        {
        }

        public override void BeginSession(GameInstance inst)
        {
            _currentSession = new AndroidGameSession(inst, null);
        }

        public override void EndSession()
        {
        }
    }
}
