using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using InControl;

namespace VelveZo.Core.GameInstancing.NoPlatform
{
    /// <summary>
    /// Game Session Manager that just acts as a no-op for devices with no platform services.
    /// </summary>
    public class NoPlatformGameSessionManager : GameSessionManager<NoPlatformGameSession, NoPlatformGameUser>
    {
        public override void                BeginSession(GameInstance inst)
        {
            // Starts a session with a null primary user, and the session constructor then calls
            // inst.Begin().
            _currentSession         = new NoPlatformGameSession(inst, null);
        }

        public override void                EndSession()
        {
            
        }
        public override void Update()
        {

		}
        /// <summary>
        /// There is no platform setup, so the callback runs at once and synchronously.
        /// </summary>
        public override void                Init(Action callback)
        {
            callback();
        }
	}
}
