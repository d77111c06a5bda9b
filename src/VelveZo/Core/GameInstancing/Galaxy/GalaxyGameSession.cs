/*
 * Session type for the Galaxy path: passes the instance and user to GameSession with null as the
 * third argument.
 */
using InControl;
using VelveZo.Save;
using Steamworks;
using UnityEngine;

namespace VelveZo.Core.GameInstancing.Galaxy
{
    public class GalaxyGameSession : GameSession<GalaxyGameUser>
    {
        public GalaxyGameSession(GameInstance gameInst, GalaxyGameUser u) : base(gameInst, u, null)
        {
        }
    }
}
