// Stand-in for the Xbox One plug-ins' start-up entry points (DataPlatform, ConsoleUtils, TextSystems, Gamepad) and UnityPlugin.SocialGroupType.
namespace DataPlatform
{
	public static class DataPlatformPlugin
	{
		public static void InitializePlugin(int creationFlags) { }
	}

	public static class StatisticsManager
	{
		public static void Create() { }
	}

	public static class AchievementsManager
	{
		public static void Create() { }
	}

	public static class EventManager
	{
		/// <summary>Registers the title's events manifest; nothing is sent anywhere.</summary>
		public static void CreateFromText(string manifest) { }
	}
}

namespace ConsoleUtils
{
	public static class ConsoleUtilsManager
	{
		public static void Create(int creationFlags) { }
	}
}

namespace TextSystems
{
	public static class TextSystemsManager
	{
		public static void Create(int creationFlags) { }
	}
}

namespace Gamepad
{
	public static class GamepadPlugin
	{
		public static void UpdatePlugin() { }
	}
}

namespace UnityPlugin
{
	public enum SocialGroupType
	{
		XboxOneOnline,
	}
}
