using System;
using VelveZo.Save;

namespace VelveZo.Core.GameInstancing
{
    /// <summary>
    /// What the game controller and GameManager see of a platform's session manager.
    /// </summary>
    public interface IGameSessionManager
    {
        GameInstance        currentInstance     { get; }

        void                Init(Action callback);
        void                Update();
        void                BeginSession(GameInstance gameInst);
        void                EndSession();
        SaveAsyncInterface  CreateSaveInterface(string profileName);
    }
}
