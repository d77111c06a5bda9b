/*
 * Generic base for platform session managers: it holds the current session and exposes that
 * session's primary user and game instance, returning null for both while no session exists.
 * Subclasses implement Init, Update, BeginSession and EndSession. Saves default to a file-system
 * interface named by the profile.
 */
using System;
using VelveZo.Save;

namespace VelveZo.Core.GameInstancing
{
    /// <summary>
    /// Handles game setup and platform-specific systems prior to the game's beginning.
    /// </summary>
    public abstract class GameSessionManager<GAME_SESSION_TYPE, GAME_USER_TYPE> : IGameSessionManager where GAME_SESSION_TYPE : GameSession<GAME_USER_TYPE> where GAME_USER_TYPE : GameLocalUser
    {
        protected GAME_SESSION_TYPE _currentSession;
        protected Type              _gameType;

        protected GAME_USER_TYPE    _currentPrimaryGameUser             { get { return _currentSession == null ? null : _currentSession.primaryUser; } }
        public GameInstance         currentInstance                     { get { return _currentSession == null ? null : _currentSession.gameInstance; } } 

        public abstract void        Init(Action callback);
        public abstract void        Update();
        public abstract void        BeginSession(GameInstance gameInst);
        public abstract void        EndSession();

        /// <summary>
        /// Subclasses can override this to store saves somewhere else.
        /// </summary>
        public virtual SaveAsyncInterface  CreateSaveInterface(string profileName)
        {
            return new FileSystemSaveAsyncInterface(profileName);
        }
    }
}
