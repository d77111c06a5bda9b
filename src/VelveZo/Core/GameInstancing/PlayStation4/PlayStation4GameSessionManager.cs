/*
 * Runs PlayStation 4 game sessions on top of the Sony NP plugin. Init starts the NP toolkit and
 * saved-data support, and the caller's callback fires from OnInit once NP reports it is ready.
 * BeginSession creates a session with no user right away and requests the user profile. If the
 * profile arrives while that request is pending, the session is rebuilt around the user. Update
 * must run every frame so the plugin can deliver these events.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;
using InControl;
using Sony.NP;
using VelveZo.Core.GameInstancing;
using VelveZo.Save;
using VelveZo.Save.PlayStation4;

namespace VelveZo.Core.GameInstancing.PlayStation4
{
	public class PlayStation4GameSessionManager : GameSessionManager<PlayStation4GameSession, PlayStation4GameUser>
	{
		/// <summary>
		/// Holds the callback from Init until the NP-initialized event fires, which invokes it once
		/// and clears it.
		/// </summary>
		Action _initCallback = null;
		/// <summary>
		/// This is set only between BeginSession and the first profile result or profile error. The
		/// profile handlers check it to tell whether a session is still waiting for its user.
		/// </summary>
		GameInstance _cachedGameInst = null;
		
		public PlayStation4GameSessionManager()
		{
		}

		public override void Init(Action callback)
		{
			// The callback is stored before the handler is attached and NP is initialized, so
			// OnInit finds it whenever the initialized event arrives.
			_initCallback = callback;
			// To disable trophy accesses and services only, pass the Sony.NP.Main.kNpToolkitCreate_DoNotInitializeTrophies constant
			Sony.NP.Main.OnNPInitialized += OnInit;
			Sony.NP.Main.Initialize( Sony.NP.Main.kNpToolkitCreate_DoNotInitializeTrophies );

			// PS4 Saved Data Initialization
			Sony.PS4.SavedGame.Main.Initialise();
		}

		/// <summary>
		/// Wires the user events, then detaches itself from the initialized event so a repeated
		/// event does nothing here. It then fires and clears the Init callback.
		/// </summary>
		void OnInit( Sony.NP.Messages.PluginMessage msg )
		{
			// Add delegates for all the others we're interested in.
			User.OnSignedIn += OnPS4UserSignIn;
			User.OnSignedOut += OnPS4UserSignOut;
			User.OnSignInError += OnPS4UserSignInError;
			User.OnGotUserProfile += OnPS4GotUserProfile;
			User.OnUserProfileError += OnPS4UserProfileError;


			Main.OnNPInitialized -= OnInit;

			if(_initCallback != null)
				_initCallback.Invoke();

			_initCallback = null;

		}

		#region GameInstanceManager
		/// <summary>
		/// A session exists as soon as this returns, even before any profile arrives, because one
		/// without a user is created below. A successful profile callback later replaces it with a
		/// session that holds the user.
		/// </summary>
		public override void BeginSession (GameInstance gameInst)
		{
			_cachedGameInst = gameInst;

			Sony.NP.ErrorCode code = Sony.NP.User.RequestUserProfile();

			// If the profile request cannot be issued, the error code and the last SCE error are
			// only logged, and the user-less session is still created.
			if (code != Sony.NP.ErrorCode.NP_OK)
			{
				Sony.NP.ResultCode sceErr;
				sceErr = new Sony.NP.ResultCode();
				Sony.NP.User.GetLastUserProfileError(out sceErr);
				Debug.LogError(code.ToString() + "  " + sceErr.className + ": " + sceErr.lastError + ", sce error 0x" + sceErr.lastErrorSCE.ToString("X8"));
			}

			_currentSession = new PlayStation4GameSession(_cachedGameInst, null);
		}

		public override void EndSession ()
		{
		}

		/// <summary>
		/// The profile name becomes the saved-game file name used by
		/// PlayStation4SaveAsyncInterface.
		/// </summary>
		public override SaveAsyncInterface CreateSaveInterface (string profileName)
		{
			return new PlayStation4SaveAsyncInterface(_currentPrimaryGameUser, profileName);
		}
		
		public override void Update ()
		{
			// Need to update every frame.
			Main.Update();
		}
		#endregion

		/// <summary>
		/// Only the first profile result after BeginSession is acted on. Later profile events find
		/// _cachedGameInst cleared and are ignored.
		/// </summary>
		void OnPS4GotUserProfile(Sony.NP.Messages.PluginMessage msg)
		{
			// Check if we are waiting for any callback.
			if (_cachedGameInst != null)
			{
				OnPS4GotFirstUser(true);
			}
		}

		void OnPS4UserProfileError(Sony.NP.Messages.PluginMessage msg)
		{
			// Check if we are waiting for any callback.
			if (_cachedGameInst != null)
			{
				OnPS4GotFirstUser(false);
			}
		}

		/// <summary>
		/// On failure the user-less session from BeginSession is kept. In either case the wait ends
		/// by clearing _cachedGameInst.
		/// </summary>
		void OnPS4GotFirstUser(bool success)
		{
			if (success)
			{
				_currentSession = new PlayStation4GameSession(_cachedGameInst, new PlayStation4GameUser(User.GetCachedUserProfile()));
			}
			else
			{
			}
			// End waiting for the callback
			_cachedGameInst = null;
		}


		void OnPS4UserSignIn( Sony.NP.Messages.PluginMessage msg)
		{
			
		}
		
		void OnPS4UserSignOut( Sony.NP.Messages.PluginMessage msg)
		{
			if (_currentSession == null || !_currentSession.isPrimaryUserLoggedIn)
			{
				// Your current user signed out.
			}

			PrintCurrentAppUserInfo("OnPS4UserSignOut: userID: ?");
		}

		void OnPS4UserSignInError( Sony.NP.Messages.PluginMessage msg)
		{
			PrintCurrentAppUserInfo("OnPS4UsersChanged: userID: ?");
		}

		/// <summary>
		/// Logs the message with the primary user's local id, online id and name, or a note that
		/// there is no primary user.
		/// </summary>
		private void PrintCurrentAppUserInfo(string message)
		{
			if (_currentPrimaryGameUser != null)
			{
				Debug.Log(message + "\n" +
					" - Current user Local ID: " + _currentPrimaryGameUser.localId + "\n" +
					" - Current user Online ID: " + _currentPrimaryGameUser.id + "\n" +
					" - Current user Gamertag: " + _currentPrimaryGameUser.userName);
			}
			else
			{
				Debug.Log(message + "\n" +
					" - (No primary user.)");
			}
		}
	}
}
