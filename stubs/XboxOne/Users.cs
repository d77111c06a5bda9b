// Stand-in for the Xbox One Users plug-in (UsersManager, User, Picture): one local signed-in Xbox Live user with a gamer picture.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Users
{
	/// <summary>
	/// Test-facing state of the stand-in (not an Xbox API): the signed-in users (the first is the app's current user), the friends'
	/// ids and gamertags, the gamer picture. Engine.Reset restores it.
	/// </summary>
	public static class StandIn
	{
		public static List<User> SignedIn;
		public static List<VelveZo.Core.GameInstancing.XboxOne.Friends.Friend> Friends;
		/// <summary>The small gamer picture: BGRA32, Picture.GetDimension(Small) pixels square.</summary>
		public static byte[] GamerPicture;

		static StandIn()
		{
			Engine.Resetting += Defaults;
			Defaults();
		}

		static void Defaults()
		{
			SignedIn = new List<User>
			{
				new User { Id = 1, Index = 0, UID = "2533274800000001", OnlineID = "LocalPlayer", GameDisplayName = "Local Player", IsSignedInLiveUser = true, AgeGroup = AgeGroup.Adult },
			};
			Friends = new List<VelveZo.Core.GameInstancing.XboxOne.Friends.Friend>();
			GamerPicture = Solid(64, 200, 160, 64, 255);
		}

		/// <summary>A user signs in or out at the console: the plug-in raises its events on a later frame.</summary>
		public static void SignIn(User user) { SignedIn.Add(user); Engine.Later(() => UsersManager.Raise(user.Id, true)); }
		public static void SignOut(User user) { SignedIn.Remove(user); Engine.Later(() => UsersManager.Raise(user.Id, false)); }

		static byte[] Solid(int size, byte b, byte g, byte r, byte a)
		{
			byte[] px = new byte[size * size * 4];
			for (int i = 0; i < px.Length; i += 4) { px[i] = b; px[i + 1] = g; px[i + 2] = r; px[i + 3] = a; }
			return px;
		}
	}

	public enum AgeGroup { Unknown, Child, Teen, Adult }

	public class User
	{
		public int Id { get; set; }
		public int Index { get; set; }
		public string UID { get; set; }
		public string OnlineID { get; set; }
		public string GameDisplayName { get; set; }
		public bool IsSignedInLiveUser { get; set; }
		public AgeGroup AgeGroup { get; set; }
	}

	public static class Picture
	{
		public enum Size { Small }

		public static int GetDimension(Size size) { return 64; }
	}

	public delegate void GetGamerPictureCallback(uint hresult, IntPtr texture, int userId);

	public static class UsersManager
	{
		const uint S_OK = 0, E_FAIL = 0x80004005;

		public static event Action<int, int> OnSignInComplete;
		public static event Action<int> OnUserSignIn;
		public static event Action<int> OnUserSignOut;
		public static event Action<int, IntPtr> OnSignOutStarted;
		public static event Action<int, bool> OnUsersChanged;
		public static event Action OnAppCurrentUserChanged;
		public static event Action<string, ulong, User, User> OnControllerPairingChanged;

		static UsersManager()
		{
			Engine.Resetting += () =>
			{
				OnSignInComplete = null; OnUserSignIn = OnUserSignOut = null; OnSignOutStarted = null;
				OnUsersChanged = null; OnAppCurrentUserChanged = null; OnControllerPairingChanged = null;
			};
		}

		public static void Create(int creationFlags) { }

		internal static void Raise(int userId, bool signedIn)
		{
			if (signedIn) OnUserSignIn?.Invoke(userId); else OnUserSignOut?.Invoke(userId);
			OnUsersChanged?.Invoke(userId, signedIn);
		}

		public static User GetAppCurrentUser() { return StandIn.SignedIn.Count > 0 ? StandIn.SignedIn[0] : null; }

		public static User FindUserById(int id) { return StandIn.SignedIn.Find(u => u.Id == id); }

		/// <summary>
		/// Copies the user's gamer picture into the texture behind texturePtr and answers on a later frame with S_OK (0).
		/// False, with no answer, when no signed-in user has that index.
		/// </summary>
		public static bool GetGamerPictureAsync(int userIndex, int size, IntPtr texturePtr, GetGamerPictureCallback callback)
		{
			User user = StandIn.SignedIn.Find(u => u.Index == userIndex);
			if (user == null)
				return false;
			Engine.Later(() =>
			{
				// The plug-in writes into the native texture: here, the live Texture2D behind that pointer.
				Texture2D tex = Array.Find(Resources.FindObjectsOfTypeAll<Texture2D>(), t => t.GetNativeTexturePtr() == texturePtr);
				if (tex != null)
					tex.LoadRawTextureData((byte[])StandIn.GamerPicture.Clone());
				callback(tex != null ? S_OK : E_FAIL, texturePtr, user.Id);
			});
			return true;
		}
	}
}
