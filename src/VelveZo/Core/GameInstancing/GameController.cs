using UnityEngine;

namespace VelveZo.Core.GameInstancing
{
    /// <summary>
    /// Handles starting, pausing and ending the game from session. Also handles multiple game instances.
    /// </summary>
    public abstract class GameController
    {
        /// <summary>
        /// Subclasses start sessions through this manager.
        /// </summary>
        protected IGameSessionManager   _sessionManager;
        /// <summary>
        /// Each subclass decides where its main instance comes from. It may be null before a
        /// session begins.
        /// </summary>
        public abstract GameInstance    mainInstance { get; }

        public GameController(IGameSessionManager sessMng) { _sessionManager = sessMng; }

        //  METHODS
        public abstract void    Begin();
        /// <summary>
        /// GameManager calls this instead of Begin when more than one scene is loaded.
        /// </summary>
        public abstract void    BeginDebug();
        /// <summary>
        /// Called every frame with Time.deltaTime.
        /// </summary>
        public virtual void     Update(float delta) { }
        /// <summary>
        /// GameManager calls these when the application loses or regains focus.
        /// </summary>
        public virtual void     OnSuspend() { }
        public virtual void     OnResume() { }
    }
}
