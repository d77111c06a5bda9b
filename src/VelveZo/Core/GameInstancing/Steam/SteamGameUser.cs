/*
 * Presents the local Steam account as a GameLocalUser. The ID and persona name are captured once
 * at construction, while sign-in state is queried live from SteamUser. Authenticate and
 * LoadFriends finish before returning and call back synchronously. LoadUserImageAsync reads the
 * medium avatar as RGBA, reverses its rows and stores the result in the inherited image cache.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using Steamworks;

namespace VelveZo.Core.GameInstancing.Steam
{
	public class SteamGameUser : GameLocalUser
	{
		#region Class variables
		CSteamID			_steamUser;
		List<IUserProfile>	_cachedFriends = new List<IUserProfile>();
		/// <summary>
		/// The persona name captured in the constructor serves as both userName and realName and is
		/// not refreshed afterwards.
		/// </summary>
		string				_userName = string.Empty;
		#endregion

		#region Class methods
		public SteamGameUser(CSteamID u)
		{ 
			_steamUser = u; 
			_userName = SteamFriends.GetPersonaName();
		}
		#endregion

		#region GameUserProfile

		public override string id
		{
			get { return _steamUser.m_SteamID.ToString(); }
		}
		
		public override int localId
		{
			get { return 0; }
		}
		
		public override string realName
		{
			get { return _userName; }
		}
		
		public override string userName
		{
			get { return _userName; }
		}
		
		public override UnityEngine.SocialPlatforms.UserState state
		{
			get { return UserState.Online; }
		}
		
		public override InControl.InputDevice currentDevice
		{
			get { return null; }
		}
		
		public override bool authenticated
		{
			get
			{	return SteamUser.BLoggedOn();	}
		}
		
		public override IUserProfile[] friends
		{
			get { return _cachedFriends.ToArray(); }
		}
		
		public override bool underage
		{
			get { return false; }
		}
		
		/// <summary>
		/// Answers at once with the current logon state; no sign-in is started.
		/// </summary>
		public override void Authenticate (System.Action<bool> callback)
		{
			callback(authenticated);
		}
		
		public override void Authenticate (System.Action<bool, string> callback)
		{
			callback(authenticated, string.Empty);
		}
		
		public override void LoadFriends (System.Action<bool> callback)
		{
			// The list is cleared and refilled; the callback always reports success.
			_cachedFriends.Clear();
			
			// The same immediate-friend flag is used for both the count and each index lookup, so
			// every index in the loop lies within the counted range.
			int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
			for(int i = 0; i < friendCount; i++)
			{
				CSteamID friend = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
				_cachedFriends.Add(new UserProfile(SteamFriends.GetFriendPersonaName(friend), friend.m_SteamID.ToString(), true, UserState.Offline, null));
			}
			Debug.Log("Loaded STEAMWORKS friends: " + _cachedFriends.Count);
			callback.Invoke(true);
		}
		
		public override void LoadUserImageAsync (System.Action<bool> callback)
		{
			int img = SteamFriends.GetMediumFriendAvatar(SteamUser.GetSteamID());
			uint width, height;
			bool hasImg = SteamUtils.GetImageSize(img, out width, out height);
			if(hasImg && width > 0 && height > 0)
			{
				// Four bytes per pixel. For example, a 64 by 64 avatar needs 16384 bytes, and its
				// row 0 lands at offset 63 * 256 = 16128 in the flipped copy.
				byte[] data  = new byte[width * height * 4];
				hasImg = SteamUtils.GetImageRGBA(img, data, (int)(width * height * 4));
				// Steam gives the rows top-down and a texture holds them bottom-up, so their order is reversed.
				byte[] flipped = new byte[data.Length];
				for (int row = 0; row < height; row++)
					System.Array.Copy(data, row * width * 4, flipped, (height - 1 - row) * width * 4, width * 4);
				// The final argument marks the texture as linear, so the raw RGBA bytes are used
				// without sRGB conversion.
				_cachedImage = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
				_cachedImage.LoadRawTextureData(flipped);
				_cachedImage.Apply();
			}
			// When the size is unknown or zero, no texture is built and the callback gets false.
			// If the RGBA read fails after sizing, a texture is still built but false is reported.
			callback.Invoke(hasImg);
		}
		#endregion
	}
}
