/*
 * Presents an Xbox One Users.User as a GameLocalUser, with identity, name, sign-in state and age
 * read live from that object. The constructor attaches to static friends and controller-pairing
 * events, so every instance sees every event and filters by its own local id. LoadFriends queues a
 * callback and requests a refresh, and the refresh event fills the friends cache and answers all
 * waiting callbacks. The gamer picture is written by the platform directly into a texture this
 * class allocates.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using VelveZo.Core.GameInstancing;

namespace VelveZo.Core.GameInstancing.XboxOne
{
	public class XboxOneGameUser : GameLocalUser
	{
		#region Class variable
		protected Users.User                   _xboxUser;
		
		/// <summary>
		/// This is a multicast delegate: LoadFriends adds to it with +=, so every caller waiting on
		/// the same refresh is answered by one result, after which the delegate is cleared.
		/// </summary>
		System.Action<bool>					  _onFriendsLoaded;
		/// <summary>
		/// Starts as an empty array and is only ever replaced by ToArray results, so friends never
		/// returns null.
		/// </summary>
		UnityEngine.SocialPlatforms.IUserProfile[] _friendsCache = new UnityEngine.SocialPlatforms.IUserProfile[0];
		#endregion
		
		#region Constructor
		/// <summary>
		/// The events are static and the handlers are never detached here, so each instance keeps
		/// receiving every refresh and pairing change.
		/// </summary>
		public XboxOneGameUser(Users.User u)
		{ 
			_xboxUser = u; 
			
			Friends.FriendsManager.OnFriendsListRefreshComplete += OnFriendListRequestComplete;
			Users.UsersManager.OnControllerPairingChanged += OnControllerPairingChanged;
		}
		#endregion

		#region GameUserProfile methods
		
		public override string id
		{
			get { return _xboxUser.UID; }
		}
		
		public override int localId
		{
			get { return _xboxUser.Id; }
		}

		public override InControl.InputDevice currentDevice
		{
			get
			{
				
				return null;
			}
		}
		
		public override string userName
		{
			get
			{
				return _xboxUser.OnlineID;
			}
		}
		
		public override string realName
		{
			get
			{
				return _xboxUser.GameDisplayName;
			}
		}
		
		public override bool authenticated
		{
			get
			{
				return _xboxUser.IsSignedInLiveUser;
			}
		}
		
		public override IUserProfile[] friends
		{
			get
			{
				return _friendsCache;
			}
		}
		
		public override bool isFriend
		{
			get
			{
				return false;
			}
		}
		
		
		public override UnityEngine.SocialPlatforms.UserState state
		{
			get
			{
				return UserState.Online;
			}
		}
		
		public override bool underage
		{
			// Compares the enums' integer values, so Child and any group numbered below it count
			// as underage.
			get{ return (int) _xboxUser.AgeGroup <= (int)Users.AgeGroup.Child;}
		}
		
		
		public override void Authenticate(System.Action<bool> callback)
		{
			callback(authenticated);
		}
		
		public override void Authenticate( System.Action<bool, string> callback)
		{
			callback(authenticated, string.Empty);
		}
		
		/// <summary>
		/// Requests the online friends group for this user's local id; the answer arrives in
		/// OnFriendListRequestComplete.
		/// </summary>
		public override void LoadFriends(System.Action<bool> callback)
		{
			_onFriendsLoaded += callback;
			Friends.FriendsManager.RefreshFriendsListForUser(localId, UnityPlugin.SocialGroupType.XboxOneOnline);
		}
		
		void OnFriendListRequestComplete(int myID, UnityPlugin.SocialGroupType groupType, Friends.FriendsList list)
		{
			// Refreshes for other local users are ignored, because all instances share this event.
			if(myID != localId) return;

			List<IUserProfile> profileList = new List<IUserProfile>();

			// A null list reports false to the waiting callbacks and keeps the previous cache.
			if(list == null)
			{
				if(_onFriendsLoaded != null)
				{
					_onFriendsLoaded(false);
					_onFriendsLoaded = null;
				}
				return;
			}

			for(int i = 0; i < list.Length; i++)
			{
				// Null entries are skipped, so the cache can be shorter than the list.
				if(list[i] != null)
				{
					profileList.Add(new UserProfile(list[i].Gamertag, list[i].XboxUserId, true, UserState.Offline, null));
				}
			}
			_friendsCache = profileList.ToArray();

			if(_onFriendsLoaded != null)
			{
				_onFriendsLoaded(true);
				_onFriendsLoaded = null;
			}
		}

		public override void LoadUserImageAsync(System.Action<bool> callback)
		{
			int userIndex = _xboxUser.Index;
			
			Users.Picture.Size size = Users.Picture.Size.Small;
			
			// Type cast to int as unity enums don't operate intuitively.
			int sz = (int)size;
			
			int dim = Users.Picture.GetDimension(size);

			// A new small-size BGRA texture replaces _cachedImage before the request is made, and
			// its native pointer is passed as the destination for the picture.
			_cachedImage = new Texture2D(dim, dim, TextureFormat.BGRA32, false);
			
			bool retVal = Users.UsersManager.GetGamerPictureAsync(
				userIndex, // User Index
				sz, // 1 is to Access gamer image.
				_cachedImage.GetNativeTexturePtr(),
				delegate(uint hresult, System.IntPtr texPtr, int userID)
				{
				// An hresult of 0 counts as success; any other value reports false.
				callback(hresult == 0);
				// This function will be called when image is loaded (NOTE : about 5 frames TIMEOUT !!!)
				});
			// The immediate return value is only logged; the callback reports the outcome.
			Debug.Log("Got user picture? " + retVal);
		}
		#endregion



		/// <summary>
		/// Logs when a controller is taken from or given to this user. Both previousUser and user
		/// are dereferenced, so both must be non-null.
		/// </summary>
		void OnControllerPairingChanged(string controllerType, ulong controllerId, Users.User previousUser, Users.User user)
		{
				// You will receive this notification when a controller is assigned or un-assigned to any local user. 
				// Use this in your game's pause state to display UI to control repairing of controllers.
				if(previousUser.Id == localId)
				Debug.Log("Controller " + controllerType + " " + controllerId + " unassigned to user " + userName + " (" + localId + ")");

				if(user.Id == localId)
				Debug.Log("Controller " + controllerType + " " + controllerId + " assigned to user " + userName + " (" + localId + ")");

		}

		
		void OnActiveDeviceChanged(InControl.InputDevice d)
		{
		}
		
	}
}
