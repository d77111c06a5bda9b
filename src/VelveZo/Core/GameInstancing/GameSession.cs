/*
 * Holds the users, save data and game instance for one session and tells users apart by localId.
 * Constructing a session calls Begin on the given game instance, so the newest session's instance
 * becomes GameInstance.current. AddUser skips a user whose localId is already listed, and
 * RemoveUser drops a user by instance or by localId. End reports success through its callback
 * unless a subclass overrides it.
 */
using System;
using System.Collections.Generic;
using VelveZo.Save;

namespace VelveZo.Core.GameInstancing
{
    /// <summary>
    /// Class that holds any data pertaining to a singular game session (starting to ending).
    /// </summary>
    public abstract class GameSession<GAME_USER_TYPE> where GAME_USER_TYPE : GameLocalUser
    {
        protected GAME_USER_TYPE            _primaryUser;
        protected SaveData                  _saveData;
        protected GameInstance              _gameInstance;
        protected List<GAME_USER_TYPE>      _allCurrentUsers                = new List<GAME_USER_TYPE>();

        //  INIT
        public GameSession(GameInstance gameInst, GAME_USER_TYPE u, SaveData save = null) 
        {
            _primaryUser = u;
            _gameInstance = gameInst;
            _saveData = save;
            // A null primary user is not listed, since IsUserLoggedIn reads localId on every entry.
            if (u != null)
                _allCurrentUsers.Add(u);
            // _gameInstance is dereferenced here, so a null gameInst throws during construction.
            _gameInstance.Begin();
        }

        //  PROPERTIES
        public GameInstance                 gameInstance                    { get { return _gameInstance; } }
        public GAME_USER_TYPE               primaryUser                     { get { return _primaryUser; } }
        public bool                         isPrimaryUserLoggedIn           { get { return _primaryUser != null && IsUserLoggedIn(_primaryUser); } }

        //  METHODS
        public void                         PauseSession()
        {
            
        }
        public void                         UnpauseSession()
        {
            
        }
        public bool                         IsUserLoggedIn(GAME_USER_TYPE u)
        {
            // Users match by localId, not by reference, so two different objects with the same
            // localId count as one logged-in user.
            return _allCurrentUsers.Exists((_u) => { return _u.localId == u.localId; });
        }
        public bool                         IsUserLoggedIn(int localId)
        {
            return _allCurrentUsers.Exists((_u) => { return _u.localId == localId; });
        }
        public void                         AddUser(GAME_USER_TYPE u)
        {
            if(!IsUserLoggedIn(u))
                _allCurrentUsers.Add(u);
        }
        public void                         RemoveUser(GAME_USER_TYPE u)
        {
            // Removal by instance uses List.Contains, which compares with Equals (reference
            // equality unless overridden), unlike the localId match in IsUserLoggedIn.
            if(_allCurrentUsers.Contains(u))
                _allCurrentUsers.Remove(u);
        }
        public void                         RemoveUser(int localID)
        {
            // Find returns null when no user has that localId, and then nothing is removed.
            GAME_USER_TYPE remove = _allCurrentUsers.Find((_u) => { return _u.localId == localID; });
            if (remove != null)
                RemoveUser(remove);
        }
        public void                         TransferOwnership(GAME_USER_TYPE u)
        {
            
        }

        //  OVERRIDEABLE METHODS
        public virtual void                 End(Action<bool> callback)
        {
            callback(true);
        }
    }
}
