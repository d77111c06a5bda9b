using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace VelveZo.Core.GameInstancing.NoPlatform
{
    /// <summary>
    /// GameSession implementation for devices with no platform services.
    /// </summary>
    public class NoPlatformGameSession : GameSession<NoPlatformGameUser>
    {
        /// <summary>
        /// No save data is passed, so the base class receives null.
        /// </summary>
        public NoPlatformGameSession(GameInstance gameInst, NoPlatformGameUser u) : base(gameInst, u) { }
    }
}
