/*
 * Runs Xbox One sessions. Init creates the platform plugins and managers in a fixed order,
 * optionally loads an events manifest, attaches user sign-in and sign-out handlers, then calls
 * back synchronously. BeginSession builds a session only when an app current user exists. The
 * sign-in and sign-out handlers then add users to, or remove users from, that session by local id.
 * Update pumps the gamepad plugin and the session each frame.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using VelveZo.Core.GameInstancing;
using VelveZo.Save;
using VelveZo.Save.XboxOne;

namespace VelveZo.Core.GameInstancing.XboxOne
{
	public class XboxOneGameSessionManager : GameSessionManager<XboxOneGameSession, XboxOneGameUser>
	{
		/// <summary>
		/// Native entry point in the DirectXTex library, called from Init with zero flags.
		/// </summary>
		[DllImport ("DirectXTex", EntryPoint = "InitializePlugin")]
		public static extern int InitializePlugin( int creationFlags );

		#region Class methods
		public XboxOneGameSessionManager()
		{
		}
		
		/// <summary>
		/// Everything here runs synchronously. The callback fires only after all managers are
		/// created and the handlers are attached, so user events reach this object from then on.
		/// </summary>
		public override void Init(Action callback)
		{
			Debug.Log("Initializing xbox plugins...");
			DataPlatform.DataPlatformPlugin.InitializePlugin(0);
			ConsoleUtils.ConsoleUtilsManager.Create(0);
			// initialize DirectX
			InitializePlugin(0);
			// Create the storage manager
			Storage.StorageManager.Create();
			Users.UsersManager.Create(0);
			Friends.FriendsManager.Create(0);
			DataPlatform.StatisticsManager.Create();			
			DataPlatform.AchievementsManager.Create();
			TextSystems.TextSystemsManager.Create(0);

			
			// The manifest is optional. A missing resource is only logged, and a resource that is
			// not a TextAsset is skipped without a message.
			UnityEngine.Object manifest = Resources.Load("NSCHEventsManifest");
			if (manifest != null)
			{
				TextAsset ta = manifest as TextAsset;
				if(ta != null)
					DataPlatform.EventManager.CreateFromText(ta.text); 
			}else{
				Debug.Log ("Events Manifest not found!");
			}

			Debug.Log("Initialized plugins successfully!");
			
			// These handlers are attached with += and never removed here, so each call to Init
			// attaches another copy.
			Users.UsersManager.OnSignInComplete += OnXboxSignInComplete;
			Users.UsersManager.OnUserSignIn += OnXboxUserSignIn;
			Users.UsersManager.OnUserSignOut += OnXboxUserSignOut;
			Users.UsersManager.OnSignOutStarted += OnXboxSignOutStarted;
			Users.UsersManager.OnUsersChanged += OnXboxUsersChanged;
			Users.UsersManager.OnAppCurrentUserChanged += OnXboxAppCurrentUserChanged;
			callback.Invoke();
		}
		#endregion

		#region GameInstanceManager
		public override void BeginSession (GameInstance gameInst)
		{
			// Without an app current user, no session is made and _currentSession keeps its
			// previous value. Until a session exists, the sign-in handlers only log.
			if(Users.UsersManager.GetAppCurrentUser() != null)
			{
				_currentSession = new XboxOneGameSession(gameInst, new XboxOneGameUser(Users.UsersManager.GetAppCurrentUser()));
			}
			else
			{
			}
		}
		
		public override void EndSession ()
		{
		}

		public override SaveAsyncInterface CreateSaveInterface (string profileName)
		{
			return new XboxOneSaveAsyncInterface(_currentPrimaryGameUser, profileName);
		}
		
		public override void Update ()
		{
			// The gamepad plugin is pumped every frame, before the session's own Update.
			Gamepad.GamepadPlugin.UpdatePlugin();
			if (_currentSession != null)
				_currentSession.Update();
		}
		#endregion
		
		/// <summary>
		/// Raises the xbox user sign in event.
		/// </summary>
		/// <param name="localUserID">Localuser identifier.</param>
		private void OnXboxUserSignIn(int localUserID)
		{
			// Negative ids, and sign-ins that arrive while there is no session, are only logged.
			// Otherwise the user found by local id is wrapped and added to the session.
			if(localUserID >= 0 && _currentSession != null)
			{
				XboxOneGameUser user = new XboxOneGameUser(Users.UsersManager.FindUserById(localUserID));
				
				// We're assuming that the mixology doesn't change how many users we need during gameplay.
				_currentSession.AddUser (user);
			}

			PrintCurrentAppUserInfo("OnXboxUserSignIn: localUserID: " + localUserID );
		}
		
		private void OnXboxSignInComplete(int result, int localUserID)
		{
			// The result code does not gate the add; it only appears in the log.
			if(localUserID >= 0 && _currentSession != null)
			{
				// Create a new local user for the now logged in user.
				XboxOneGameUser user = new XboxOneGameUser(Users.UsersManager.FindUserById(localUserID));
				
				// We're assuming that the mixology doesn't change how many users we need during gameplay.
				_currentSession.AddUser (user);
			}
			PrintCurrentAppUserInfo("OnXboxSignInComplete: result: " + result + " userID: " + localUserID );
		}
		
		private void OnXboxUserSignOut(int localUserID)
		{
			// Removes the user by local id whenever a session exists. The log afterwards shows the
			// primary user as it stands after the removal.
			if (_currentSession != null)
				_currentSession.RemoveUser (localUserID);
			
			if(_currentSession == null || !_currentSession.isPrimaryUserLoggedIn)
			{
			}
			PrintCurrentAppUserInfo("OnXboxUserSignOut: userID: " + localUserID );
		}
		
		private void OnXboxSignOutStarted(int localUserID, IntPtr deferral)
		{
			PrintCurrentAppUserInfo("OnXboxSignOutStarted: userID: " + localUserID );
		}
		
		private void OnXboxUsersChanged(int localUserID, bool wasAdded)
		{
			PrintCurrentAppUserInfo("OnXboxUsersChanged: userID: " + localUserID + " was added: " + wasAdded );
		}

		private void OnXboxAppCurrentUserChanged()
		{
			PrintCurrentAppUserInfo("OnXboxAppCurrentUserChanged" );
		}

		void OnXboxConstrained(bool isConstrained)
		{
			// Pauses only when the console becomes constrained; leaving that state does not
			// unpause here. Requires _currentSession to be set.
			if(isConstrained)
				_currentSession.PauseSession();
		}
		
		
		/// <summary>
		/// To be called when the Xbox is suspended. 
		/// </summary>
		void OnXboxSuspending()
		{
			// Requires _currentSession to be set.
			_currentSession.PauseSession();
		}
		
		
		/// <summary>
		/// To be called when the system resumes.
		/// </summary>
		/// <param name="span">Span.</param>
		void OnXboxResuming(double span)
		{
			// Requires _currentSession to be set; the span argument is not used.
			_currentSession.UnpauseSession();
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
