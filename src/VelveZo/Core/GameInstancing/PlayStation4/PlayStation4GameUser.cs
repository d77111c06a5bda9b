/*
 * Presents a Sony NP user profile as a GameLocalUser. Identity and name accessors read the profile
 * snapshot passed in at construction. Sign-in and friends requests are asynchronous: each call
 * stores one pending callback and asks the plugin, and the plugin's events later invoke that
 * callback once and clear it. The avatar is downloaded from the profile's URL and kept in the
 * inherited image cache.
 */
using System;
using System.Text;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using Sony.NP;

namespace VelveZo.Core.GameInstancing.PlayStation4
{
	public class PlayStation4GameUser : GameLocalUser
	{
		#region Variables
		/// <summary>
		/// Every accessor reads this profile, so it must be non-null.
		/// </summary>
		protected User.UserProfile _ps4User = null;
		
		/// <summary>
		/// Stays null until the first successful friends response, so friends returns null before
		/// then.
		/// </summary>
		IUserProfile[] _cachedFriendList = null;

		/// <summary>
		/// Each of these holds one pending request. A second LoadFriends or Authenticate before the
		/// reply replaces the earlier callback.
		/// </summary>
		Action<bool> _friendsCallback = null;
		Action<bool> _signInCallback = null;
		#endregion

		#region Constructor
		/// <summary>
		/// The handlers attach to static plugin events, so each instance created receives every
		/// sign-in and friends event.
		/// </summary>
		public PlayStation4GameUser(User.UserProfile u)
		{
			_ps4User = u;

			// Add these delegates to update the underlying data
			User.OnSignedIn += OnSignIn;
			User.OnSignInError += OnSignInError;

			Friends.OnGotFriendsList += OnGotFriends;
			Friends.OnFriendsListError += OnFriendsError;
		}
		#endregion
		#region Accessors
		public override string id
		{
			get { return _ps4User.npAccountId.ToString(); }
		}

		public override int localId
		{
			get { return (int)_ps4User.npAccountId; }
		}

		public override string userName
		{
			get { return _ps4User.onlineID; }
		}

		/// <summary>
		/// Joins the non-empty parts with single spaces. For example, first "Ann", empty middle and
		/// last "Lee" give "Ann Lee". When all three are empty, the online id is returned instead.
		/// </summary>
		public override string realName
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if(!String.IsNullOrEmpty(_ps4User.firstName))
					sb.Append(_ps4User.firstName);
				
				if (!String.IsNullOrEmpty(_ps4User.middleName))
				{
					if (sb.Length > 0)
						sb.Append(" ");
					sb.Append(_ps4User.middleName);
				}
				if (!String.IsNullOrEmpty(_ps4User.lastName))
				{
					if (sb.Length > 0)
						sb.Append(" ");
					sb.Append(_ps4User.lastName);
				}
				
				if (sb.Length == 0)
					return _ps4User.onlineID;
				
				return sb.ToString();
			}
		}
		
		public override UserState state
		{
			get
			{
				return UserState.Online;
			}
		}

		/// <summary>
		/// inControl Input device. 
		/// </summary>
		/// <value>The current device.</value>
		public override InputDevice currentDevice
		{
			get
			{
				foreach (InputDevice device in InputManager.Devices)
				{
					if (typeof(UnityInputDevice).IsAssignableFrom(device.GetType()))
					{
					}
				}
				return null;
			}
		}
		
		
		/// <summary>
		/// Gets a value indicating whether this user is "UnderAge" (13 on PS4).
		/// </summary>
		/// <value><c>true</c> if underage; otherwise, <c>false</c>.</value>
		public override bool underage
		{
			// An age below 13 counts as underage; an age of exactly 13 does not.
			get { return _ps4User.age < 13; }
		}


		public override IUserProfile[] friends
		{
			get
			{
				return _cachedFriendList;
			}
		}

		/// <summary>
		/// OnGotFriends or OnFriendsError answers the stored callback later.
		/// </summary>
		public override void LoadFriends(Action<bool> callback)
		{
			_friendsCallback = callback;
			Friends.RequestFriendsList();
		}

		/// <summary>
		/// Gets the first user's image.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public override void LoadUserImageAsync(Action<bool> callback)
		{
			string url = _ps4User.avatarURL;
			WWW getImage = new WWW(url);

			// When an image is already cached, the callback gets true at once and the new request
			// is not waited on.
			if(_cachedImage == null)
			{
				// The success flag from StartWWW is not consulted. The result is judged only by
				// whether the request produced a texture.
				AsyncHelper.StartWWW(getImage, (success)=>{
					if(getImage.texture != null)
					{
						_cachedImage = getImage.texture;
						callback.Invoke(true);
					}
					else
					{
						Debug.LogError("Profile image not found!!!");
						callback.Invoke(false);
					}
				});	
			}
			else
			{
				callback.Invoke(true);
			}

		}
		
		
		/// <summary>
		/// Returns whether or not the user is associted to this system.
		/// </summary>
		/// <value><c>true</c> if this instance is authenticated; otherwise, <c>false</c>.</value>
		public override bool authenticated
		{
			get { return User.IsSignedInPSN; }
		}
		
		
		/// <summary>
		/// Returns right after issuing the sign-in, and the plugin's immediate result is only
		/// logged. The callback fires later from OnSignIn or OnSignInError.
		/// </summary>
		public override void Authenticate(Action<bool> callback)
		{
			// on PS4 we don't actually need a call back, but we need it waitable. 
			_signInCallback = callback;

			ErrorCode signInResult = User.SignIn();
			Debug.Log(signInResult);
		}


		public override void Authenticate(Action<bool, string> callback)
		{
			// We don't use this on PS4.
			callback.Invoke(false, string.Empty);
		}
		#endregion


		#region Sony.NP Callbacks
		
		/// <summary>
		/// Rebuilds the cached list from the plugin's cache. Each friend becomes a profile with the
		/// online id as name and the account id as id, marked as a friend and Offline. A null cache
		/// reports failure and leaves the previous list in place.
		/// </summary>
		void OnGotFriends(Sony.NP.Messages.PluginMessage msg)
		{
			Sony.NP.Friends.Friend[] friends = Friends.GetCachedFriendsList();
			if(friends == null)
			{
				CallFriendsCallback(false);
				return;
			}

			List<IUserProfile> resultList = new List<IUserProfile>();

			for(int i = 0; i < friends.Length; i++)
			{
				resultList.Add(new UserProfile(friends[i].onlineID, friends[i].npAccountId.ToString(), true, UserState.Offline, null));
			}
			
			_cachedFriendList = resultList.ToArray();
			
			CallFriendsCallback(true);
		}
		
		void OnFriendsError(Sony.NP.Messages.PluginMessage msg)
		{
			CallFriendsCallback(false);
		}
		

		
		/// <summary>
		/// Invokes and then clears the pending callback, so a result that arrives with nothing
		/// pending, or a second result, is dropped.
		/// </summary>
		void CallFriendsCallback(bool success)
		{
			if(_friendsCallback != null)
			{
				_friendsCallback.Invoke(success);
				_friendsCallback = null;
			}
		}

		void OnSignIn(Sony.NP.Messages.PluginMessage msg)
		{
			CallSignInCallback(true);
		}
		
		void OnSignInError(Sony.NP.Messages.PluginMessage msg)
		{
			CallSignInCallback(false);
		}
		
		/// <summary>
		/// Clears the sign-in callback after one call, so only the first sign-in event after
		/// Authenticate answers it.
		/// </summary>
		void CallSignInCallback(bool success)
		{
			if(_signInCallback != null)
			{
				_signInCallback.Invoke(success);
				_signInCallback = null;
			}
		}
		#endregion
	}
}
