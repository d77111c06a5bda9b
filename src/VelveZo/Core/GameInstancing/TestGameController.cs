/*
 * A GameController for the test framework that loads test scenes additively through AsyncHelper
 * and starts sessions once loading completes. Begin loads TestMainMenu; StartNewGame and
 * StartLoadedGame load TestControllerScene and then pass a new TestGameInstance to the session
 * manager's BeginSession. mainInstance follows the session manager's current instance, which is
 * null until a session has begun.
 */
using UnityEngine;
using System;
using VelveZo.AssetBundleManagement;
using UnityEngine.SceneManagement;
using VelveZo.Save;

namespace VelveZo.Core.GameInstancing
{
    /// <summary>
    /// A game controller that can be used as part of the test framework.
    /// </summary>
    public class TestGameController : GameController
    {
        public TestGameController(IGameSessionManager sessMgr) : base(sessMgr) { }
        public override GameInstance             mainInstance            { get { return _sessionManager.currentInstance; } }

        public override void                    Begin()
        {
            AsyncHelper.StartCoroutine(SceneManager.LoadSceneAsync("TestMainMenu", LoadSceneMode.Additive), () =>
            {
            }, string.Empty);
        }
        public override void                    BeginDebug()
        {
            
        }
        public void                             StartNewGame()
        {
			Debug.Log("Beginning new game TEST session with manager: " + _sessionManager.GetType().Name);
            AsyncHelper.StartCoroutine(SceneManager.LoadSceneAsync("TestControllerScene", LoadSceneMode.Additive), () =>
            {
                // BeginSession runs inside the load's completion callback, so the session starts
                // only after TestControllerScene has loaded.
                _sessionManager.BeginSession(new TestGameInstance());
            }, string.Empty);
        }
        public void                             StartLoadedGame(string profileName)
        {
            Debug.Log("Beginning loaded game TEST session with manager: " + _sessionManager.GetType().Name);
            SaveData saveProfile = null;
            
            AsyncHelper.StartCoroutine(SceneManager.LoadSceneAsync("TestControllerScene", LoadSceneMode.Additive), () =>
            {
                _sessionManager.BeginSession(new TestGameInstance(saveProfile));
            }, string.Empty);
        }
    }
}
