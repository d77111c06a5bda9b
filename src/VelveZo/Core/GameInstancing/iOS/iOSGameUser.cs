/*
 * Represents the local player through the Steamworks API. Identity, name and login state come from
 * the current Steam user, the friends list is read into a cache on request, and the avatar is
 * copied into a texture. localId is fixed at 0, and state, age flag and device are constants.
 * friends stays empty until LoadFriends runs, and LoadUserImageAsync fills _cachedImage before it
 * calls back.
 */
namespace VelveZo.Core.GameInstancing.iOS
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;
	using UnityEngine.SocialPlatforms.Impl;
	using InControl;
	using Steamworks;

	public class iOSGameUser : GameLocalUser
	{
		/// <summary>
		/// Used only to build id; the display name is read separately at construction.
		/// </summary>
		private CSteamID _steamUser;
		private List<IUserProfile> _cachedFriends = new List<IUserProfile>();
		/// <summary>
		/// Read once in the constructor, so a later persona name change is not picked up.
		/// </summary>
		private string _userName = string.Empty;

		public iOSGameUser(CSteamID u)
		{
			_steamUser = u;
			_userName = SteamFriends.GetPersonaName();
		}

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

		public override UserState state
		{
			get { return UserState.Online; }
		}

		public override InputDevice currentDevice
		{
			get { return null; }
		}

		public override bool authenticated
		{
			get { return SteamUser.BLoggedOn(); }
		}

		public override IUserProfile[] friends
		{
			// Returns a new array from the cache, so callers cannot change the cache through it.
			get { return _cachedFriends.ToArray(); }
		}

		public override bool underage
		{
			get { return false; }
		}

		public override void Authenticate(System.Action<bool> callback)
		{
			// Reports the current Steam login state immediately; no sign-in flow is started.
			callback(authenticated);
		}

		public override void Authenticate(System.Action<bool, string> callback)
		{
			callback(authenticated, string.Empty);
		}

		public override void LoadFriends(System.Action<bool> callback)
		{
			_cachedFriends.Clear();
			
			// Rebuilds the cache from immediate friends only. Each entry keeps the friend's
			// persona name and Steam ID as text and is marked as a friend with offline state.
			for (int i = 0; i < SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate); i++)
			{
				CSteamID friend = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
				_cachedFriends.Add(new UserProfile(SteamFriends.GetFriendPersonaName(friend), friend.m_SteamID.ToString(), true, UserState.Offline, null));
			}

			Debug.Log("Loaded STEAMWORKS friends: " + _cachedFriends.Count);

			callback(true);
		}

		public override void LoadUserImageAsync(System.Action<bool> callback)
		{
			// The callback gets the result of the last Steam query made, and the texture is
			// rebuilt only when the image has a non-zero size.
			int imageId = SteamFriends.GetMediumFriendAvatar(SteamUser.GetSteamID());
			uint width, height;
			bool success = SteamUtils.GetImageSize(imageId, out width, out height);
			if (success && width > 0 && height > 0)
			{
				// Four bytes per pixel in RGBA order; a 64x64 avatar needs 16384 bytes.
				byte[] imageBuffer = new byte[width * height * 4];
				success = SteamUtils.GetImageRGBA(imageId, imageBuffer, (int)(width * height * 4));
				// Steam gives the rows top-down and a texture holds them bottom-up, so their order is reversed.
				byte[] flipped = new byte[imageBuffer.Length];
				for (int row = 0; row < height; row++)
					System.Array.Copy(imageBuffer, row * width * 4, flipped, (height - 1 - row) * width * 4, width * 4);
				
				// No mipmaps and linear colour, so the raw data must be exactly width*height*4
				// bytes, which the flipped buffer matches.
				_cachedImage = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
				_cachedImage.LoadRawTextureData(flipped);
				_cachedImage.Apply();
			}

			callback(success);
		}
	}
}
