/*
 * Holds one player's run: its save data, a progression manager and a game variable state manager,
 * all created in either constructor. Begin makes the instance the static current one, and reading
 * current before any Begin creates a default instance with a warning. Setting Paused to a new
 * value raises OnGamePause or OnGameResume; setting it to the value it already has raises nothing.
 */
using System;
using VelveZo.Save;
using VelveZo.Progression;
using VelveZo.Variables;
using VelveZo.NightDraft;

namespace VelveZo.Core.GameInstancing
{    
    /// <summary>
    /// Stores one user's playing instance.
    /// </summary>
	public class GameInstance
	{
        private static GameInstance _current                                = null;

        protected SaveData              _currentSave;
        protected ProgressionManager    _progressionManager;
        protected GameVariableStateManager    _variables;

        private bool                    _paused                             = false;

        /// <summary>
        /// Both events start with an empty handler, so they are non-null unless someone assigns
        /// null.
        /// </summary>
        public Action                   OnGamePause                         = () => { };
        public Action                   OnGameResume                        = () => { };

        public GameInstance()
        {
            _currentSave            = new SaveData();
            // The progression manager is handed CreatePlayer, which always returns a
            // RalraniaNightDraftPlayer for the draft, director and completion callback it is
            // given.
            _progressionManager     = new ProgressionManager(CreatePlayer);
            _variables              = new GameVariableStateManager();
        }
        public GameInstance(SaveData loadData)
        {
            // A null loadData falls back to an empty SaveData, so this constructor then behaves
            // like the parameterless one.
            _currentSave            = loadData ?? new SaveData();
            _progressionManager     = new ProgressionManager(CreatePlayer);
            _variables              = new GameVariableStateManager();
        }

        public static GameInstance  current
        {
            get
            {
                if (_current == null)
                {
                    UnityEngine.Debug.LogWarning("No GameInstance is available; creating proxy GameInstance. Please start the game from GameManager.unity in the future.");
                    _current                    = new GameInstance();
                }

				return _current;
            }
            protected set { _current = value; }
        }
        public bool                 Paused
        {
            get { return _paused; }
            set
            {
                if (_paused != value)
                {
                    _paused = value;
                    if (_paused)
                    {
                        if(OnGamePause != null)
                            OnGamePause();
                    }
                    else if(OnGameResume != null)
                    {
                        OnGameResume();
                    }
                }
            }
        }
        public ProgressionManager   progressionManager      { get { return _progressionManager; } }
        public GameVariableStateManager   
                                    variables               { get { return _variables; } }

        private NightDraftBasePlayer CreatePlayer(NightDraft.NightDraft draft, NightDraftDirector dir, Action<string> onComplete)
        {
            return new RalraniaNightDraftPlayer(draft, dir, onComplete);
        }

        /// <summary>
        /// GameSession's constructor calls Begin, which makes the session's instance the current
        /// one; overrides can extend this.
        /// </summary>
        public virtual void         Begin()
        {
            _current = this;
        }
	}
}
