// Stand-in for Steamworks.NET's id and handle types (CSteamID, SteamAPICall_t) and EFriendFlags.
namespace Steamworks
{
	/// <summary>
	/// Lacks the constructors and equality operators of Steamworks.NET's CSteamID.
	/// </summary>
	public struct CSteamID
	{
		public ulong m_SteamID;
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;

		public static bool operator ==(SteamAPICall_t a, SteamAPICall_t b) { return a.m_SteamAPICall == b.m_SteamAPICall; }
		public static bool operator !=(SteamAPICall_t a, SteamAPICall_t b) { return a.m_SteamAPICall != b.m_SteamAPICall; }
		public override bool Equals(object o) { return o is SteamAPICall_t c && c == this; }
		public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
	}

	public enum EFriendFlags
	{
		k_EFriendFlagImmediate = 0x04,
	}
}
