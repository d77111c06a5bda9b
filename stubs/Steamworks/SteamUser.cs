// Stand-in for Steamworks.NET's SteamUser, SteamFriends and SteamUtils: one local signed-in user, its friends and its avatar.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	/// <summary>Test-facing state of the stand-in (not a Steamworks API): the local user as the SDK reports it; Engine.Reset restores it.</summary>
	public static class StandIn
	{
		public static ulong SteamID;
		public static string PersonaName;
		public static bool LoggedOn;
		/// <summary>The immediate friends: Steam id and persona name.</summary>
		public static List<(ulong id, string name)> Friends;
		/// <summary>Medium avatar: AvatarSize x AvatarSize RGBA32 pixels, rows top-down as Steam gives them; null means the user has no avatar.</summary>
		public static int AvatarSize;
		public static byte[] AvatarRGBA;

		static StandIn()
		{
			Engine.Resetting += Defaults;
			Defaults();
		}

		static void Defaults()
		{
			SteamID = 76561197960287930UL;
			PersonaName = "LocalPlayer";
			LoggedOn = true;
			Friends = new List<(ulong id, string name)>();
			AvatarSize = 64;
			AvatarRGBA = Solid(64, 64, 160, 200, 255);
		}

		static byte[] Solid(int size, byte r, byte g, byte b, byte a)
		{
			byte[] px = new byte[size * size * 4];
			for (int i = 0; i < px.Length; i += 4) { px[i] = r; px[i + 1] = g; px[i + 2] = b; px[i + 3] = a; }
			return px;
		}
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID() { return new CSteamID { m_SteamID = StandIn.SteamID }; }
		public static bool BLoggedOn() { return StandIn.LoggedOn; }
	}

	public static class SteamFriends
	{
		const int LocalAvatar = 1;

		public static string GetPersonaName() { return StandIn.PersonaName; }

		public static int GetFriendCount(EFriendFlags iFriendFlags) { return StandIn.Friends.Count; }

		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) { return new CSteamID { m_SteamID = StandIn.Friends[iFriend].id }; }

		/// <summary>Empty for a user who is not a friend.</summary>
		public static string GetFriendPersonaName(CSteamID steamIDFriend) { return StandIn.Friends.Find(f => f.id == steamIDFriend.m_SteamID).name ?? string.Empty; }

		/// <summary>An image handle for SteamUtils, or 0 when the user has no avatar (friends have none here).</summary>
		public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
		{
			return steamIDFriend.m_SteamID == StandIn.SteamID && StandIn.AvatarRGBA != null ? LocalAvatar : 0;
		}
	}

	public static class SteamUtils
	{
		public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
		{
			bool ok = iImage == 1 && StandIn.AvatarRGBA != null;
			pnWidth = pnHeight = ok ? (uint)StandIn.AvatarSize : 0;
			return ok;
		}

		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
		{
			byte[] px = StandIn.AvatarRGBA;
			if (iImage != 1 || px == null || nDestBufferSize < px.Length || pubDest.Length < px.Length)
				return false;
			Array.Copy(px, pubDest, px.Length);
			return true;
		}
	}
}
