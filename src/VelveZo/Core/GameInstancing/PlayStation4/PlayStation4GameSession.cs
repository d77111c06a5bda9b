/*
 * Session for PlayStation 4 users that, on creation, registers the trophy pack through Sony.NP and
 * logs the returned error code.
 */
using VelveZo.Save;
using VelveZo.Save.PlayStation4;
using Sony.NP;
using UnityEngine;

namespace VelveZo.Core.GameInstancing.PlayStation4
{
    public class PlayStation4GameSession : GameSession<PlayStation4GameUser>
    {
        public PlayStation4GameSession(GameInstance gameInst, PlayStation4GameUser u) : base(gameInst, u, null)
        {
            ErrorCode ret = Trophies.RegisterTrophyPack();

            Debug.Log("Registered trophies: " + ret);
        }
    }
}
