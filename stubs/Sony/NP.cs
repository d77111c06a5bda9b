// Stand-in for Sony's NP toolkit plugin (Sony.NP): a local signed-in PSN user, its profile and friends; answers are queued and delivered by Main.Update.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace Sony.NP
{
	/// <summary>Test-facing state of the stand-in (not a Sony API): the local user as the toolkit reports it; Engine.Reset restores it.</summary>
	public static class StandIn
	{
		public static bool SignedIn;
		public static User.UserProfile Profile;
		public static List<Friends.Friend> FriendList;
		/// <summary>The avatar as PNG bytes; a profile answer writes it to persistentDataPath/ps4/avatar.png and points avatarURL there. Null: no avatar.</summary>
		public static byte[] AvatarPng;

		static StandIn()
		{
			Engine.Resetting += Defaults;
			Defaults();
		}

		static void Defaults()
		{
			SignedIn = true;
			Profile = new User.UserProfile
			{
				npAccountId = 0x1234ABCD5678UL, onlineID = "LocalPlayer", firstName = "Local", lastName = "Player", age = 30, avatarURL = string.Empty,
			};
			FriendList = new List<Friends.Friend>();
			AvatarPng = Png(64, 64, 160, 200);
		}

		// A size x size RGB PNG of one colour.
		static byte[] Png(int size, byte r, byte g, byte b)
		{
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
				for (int y = 0; y < size; y++)
				{
					z.WriteByte(0);
					for (int x = 0; x < size; x++) { z.WriteByte(r); z.WriteByte(g); z.WriteByte(b); }
				}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10 });
			Chunk(png, "IHDR", new byte[] { 0, 0, 0, (byte)size, 0, 0, 0, (byte)size, 8, 2, 0, 0, 0 });
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte x in body)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			crc = ~crc;
			s.Write(new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
			s.Write(body);
			s.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
		}
	}

	public enum ErrorCode
	{
		NP_OK = 0,
		NP_ERR_NOT_INITIALIZED,
	}

	public struct ResultCode
	{
		public string className;
		public ErrorCode lastError;
		public int lastErrorSCE;
	}

	public class Messages
	{
		public class PluginMessage { }
	}

	public static class Main
	{
		public const uint kNpToolkitCreate_DoNotInitializeTrophies = 0x2;

		internal static uint _flags;
		static readonly List<Action> _pending = new List<Action>();

		public static event Action<Messages.PluginMessage> OnNPInitialized;

		static Main()
		{
			Engine.Resetting += () => { _flags = 0; _pending.Clear(); OnNPInitialized = null; };
		}

		public static void Initialize(uint createFlags)
		{
			_flags = createFlags;
			Post(() => OnNPInitialized?.Invoke(new Messages.PluginMessage()));
		}

		/// <summary>Delivers every answer queued before this call.</summary>
		public static void Update()
		{
			Action[] due = _pending.ToArray();
			_pending.Clear();
			foreach (Action a in due)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void Post(Action answer) { _pending.Add(answer); }
	}

	public static class User
	{
		public class UserProfile
		{
			public ulong npAccountId;
			public string onlineID;
			public string firstName;
			public string middleName;
			public string lastName;
			public int age;
			public string avatarURL;
		}

		static UserProfile _cached;

		public static event Action<Messages.PluginMessage> OnSignedIn;
		public static event Action<Messages.PluginMessage> OnSignedOut;
		public static event Action<Messages.PluginMessage> OnSignInError;
		public static event Action<Messages.PluginMessage> OnGotUserProfile;
		public static event Action<Messages.PluginMessage> OnUserProfileError;

		static User()
		{
			Engine.Resetting += () => { _cached = null; OnSignedIn = OnSignedOut = OnSignInError = OnGotUserProfile = OnUserProfileError = null; };
		}

		public static bool IsSignedInPSN { get { return StandIn.SignedIn; } }

		public static ErrorCode SignIn()
		{
			Main.Post(() => (StandIn.SignedIn ? OnSignedIn : OnSignInError)?.Invoke(new Messages.PluginMessage()));
			return ErrorCode.NP_OK;
		}

		public static ErrorCode RequestUserProfile()
		{
			Main.Post(() =>
			{
				_cached = StandIn.Profile;
				if (StandIn.AvatarPng != null)
				{
					string path = Path.Combine(Application.persistentDataPath, "ps4", "avatar.png");
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllBytes(path, StandIn.AvatarPng);
					_cached.avatarURL = new Uri(path).AbsoluteUri;
				}
				OnGotUserProfile?.Invoke(new Messages.PluginMessage());
			});
			return ErrorCode.NP_OK;
		}

		/// <summary>The last profile request's error; requests here do not fail.</summary>
		public static void GetLastUserProfileError(out ResultCode result)
		{
			result = new ResultCode { className = "User", lastError = ErrorCode.NP_OK };
		}

		/// <summary>Null until a profile request has been answered.</summary>
		public static UserProfile GetCachedUserProfile() { return _cached; }
	}

	public static class Friends
	{
		public class Friend
		{
			public ulong npAccountId;
			public string onlineID;
		}

		static Friend[] _cached;

		public static event Action<Messages.PluginMessage> OnGotFriendsList;
		public static event Action<Messages.PluginMessage> OnFriendsListError;

		static Friends()
		{
			Engine.Resetting += () => { _cached = null; OnGotFriendsList = OnFriendsListError = null; };
		}

		public static ErrorCode RequestFriendsList()
		{
			Main.Post(() =>
			{
				_cached = StandIn.FriendList.ConvertAll(f => new Friend { npAccountId = f.npAccountId, onlineID = f.onlineID }).ToArray();
				OnGotFriendsList?.Invoke(new Messages.PluginMessage());
			});
			return ErrorCode.NP_OK;
		}

		/// <summary>Null until a friends request has been answered.</summary>
		public static Friend[] GetCachedFriendsList() { return _cached; }
	}

	public static class Trophies
	{
		public static ErrorCode RegisterTrophyPack()
		{
			return (Main._flags & Main.kNpToolkitCreate_DoNotInitializeTrophies) != 0 ? ErrorCode.NP_ERR_NOT_INITIALIZED : ErrorCode.NP_OK;
		}
	}
}
