// Stand-in for the Xbox One Friends plug-in (FriendsManager, FriendsList, Friend): the signed-in user's friends, answered on a later frame.
// It sits in VelveZo.Core.GameInstancing.XboxOne.Friends, not in the plug-in's top-level `Friends`: both platform folders build into
// one assembly, and a top-level namespace `Friends` would hide the type Sony.NP.Friends that PlayStation4GameUser imports by
// `using Sony.NP;`. XboxOneGameUser (namespace VelveZo.Core.GameInstancing.XboxOne) still reaches this one as `Friends.X`.
using System;
using System.Collections.Generic;

namespace VelveZo.Core.GameInstancing.XboxOne.Friends
{
	public class Friend
	{
		public string XboxUserId { get; set; }
		public string Gamertag { get; set; }
	}

	public class FriendsList
	{
		readonly Friend[] _friends;

		internal FriendsList(IEnumerable<Friend> friends) { _friends = new List<Friend>(friends).ToArray(); }

		public int Length { get { return _friends.Length; } }

		public Friend this[int index] { get { return _friends[index]; } }
	}

	public static class FriendsManager
	{
		public static event Action<int, UnityPlugin.SocialGroupType, FriendsList> OnFriendsListRefreshComplete;

		static FriendsManager()
		{
			UnityEngine.Engine.Resetting += () => OnFriendsListRefreshComplete = null;
		}

		public static void Create(int creationFlags) { }

		/// <summary>Answers with the user's friends, or a null list when no signed-in user has that id.</summary>
		public static void RefreshFriendsListForUser(int userId, UnityPlugin.SocialGroupType group)
		{
			UnityEngine.Engine.Later(() =>
			{
				FriendsList list = Users.UsersManager.FindUserById(userId) != null ? new FriendsList(Users.StandIn.Friends) : null;
				OnFriendsListRefreshComplete?.Invoke(userId, group, list);
			});
		}
	}
}
