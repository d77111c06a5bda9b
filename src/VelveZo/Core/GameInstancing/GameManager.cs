/*
 * Boots the game from a scene object: Awake subscribes to asset bundle error events, creates a
 * session manager and, once that manager's Init calls back, builds the GameController that the
 * serialized _gameControllerType names. Each frame it forwards Update to the session manager and
 * the controller, and focus changes become OnSuspend and OnResume calls on the controller. The
 * static _main and _fullyInitialized fields decide which GameManager boots the game. Every
 * instance subscribes the connection error handler and unsubscribes it in OnDestroy.
 */
using UnityEngine;
using System;
using UnityEngine.Assertions;
using VelveZo.AssetBundleManagement;
using VelveZo.Core.GameInstancing.Android;
using UnityEngine.SceneManagement;

namespace VelveZo.Core.GameInstancing
{
    /// <summary>
    /// Entry point for game itself; singleton and persists through the main game scene.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        private static GameManager      _main                   = null;

        [SerializeField]
        private GameControllerType      _gameControllerType;
        [SerializeField]
        private AssetBundleObject       _productDatabaseBundle;

        private static bool             _fullyInitialized       = false;

        private IGameSessionManager     _gameSessionManager;
        private GameController          _gameController;

        public static GameManager       main                    { get { return _main; } }
        public GameController           gameController          { get { return _gameController; } }
        public GameInstance             gameInstance            { get { return _gameController.mainInstance; } }

        private void                    Awake()
        {
            // Subscribing comes before the ownership check, so even a GameManager that does not
            // take over shows connection errors until OnDestroy removes the handler.
            AssetBundleManifestSingleton.instance.OnBundleManifestError += ShowConnectionError;
            AssetBundleManager.OnDownloadError += ShowConnectionError;

            // A new GameManager takes over when none exists (a reload destroys the old one with
            // its scene) or the running one has not begun its game.
            if (_main == null || !_fullyInitialized)
            {
                _main = this;
                Debug.developerConsoleVisible = true;
                Application.targetFrameRate = 60;
                Assert.raiseExceptions = true;

                BeginGame();
                // The flag is set as soon as BeginGame returns, which may be before Init's
                // callback has built the controller.
                _fullyInitialized = true;
            }
        }
        private void                    Update()
        {
            // Both fields can be null: the session manager before BeginGame, and the controller
            // until Init calls back, or for good if the type check fails.
            if(_gameSessionManager != null)
                _gameSessionManager.Update();
            if(_gameController != null)
                _gameController.Update(Time.deltaTime);
        }
        private void                    OnApplicationFocus(bool focus)
        {
            if ( !focus )
            {
                if(_gameController != null)
					_gameController.OnSuspend ();
            }
            else
            {
                if(_gameController != null)
					_gameController.OnResume ();
            }
        }
        private void                    OnDestroy()
        {
            AssetBundleManifestSingleton.instance.OnBundleManifestError -= ShowConnectionError;
            AssetBundleManager.OnDownloadError -= ShowConnectionError;
        }

        public virtual IGameSessionManager CreateGameSessionManager()
        {
            return new AndroidGameSessionManager();
        }
        private void                    BeginGame()
        {
            _gameSessionManager = CreateGameSessionManager();

            _gameSessionManager.Init(() =>
            {
                // The enum value is turned into a type name and resolved by reflection;
                // Type.GetType with an unqualified name searches only the calling assembly and
                // mscorlib.
                System.Type type = Type.GetType(CoreEnumerations.GameControllerTypeToString(_gameControllerType));
                if (type == null || !typeof (GameController).IsAssignableFrom(type))
                    Debug.LogError("Could not start game: " + _gameControllerType + " not a valid GameController type!");
                else
                {
                    // The chosen type needs a public constructor taking an IGameSessionManager and
                    // an AssetBundleObject, in that order.
                    _gameController = Activator.CreateInstance(type, _gameSessionManager, _productDatabaseBundle) as GameController;

                    if (SceneManager.sceneCount > 1) //first scene is game, any extra scene is debug
                        _gameController.BeginDebug();
                    else
                        _gameController.Begin();
                }
            });
        }

        private void                    ShowConnectionError(string error)
        {
            ConnectionError.Show(error);
        }
    }
}
