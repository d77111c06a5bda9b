/*
 * Maps enum values to their names through arrays filled once by the static constructor.
 * Enum.GetNames returns names in value order and the lookup indexes by the numeric value. Each
 * enum's values must therefore run 0, 1, 2 and so on for the names to match.
 */
using System;
using VelveZo;
using VelveZo.Core;

namespace VelveZo.Core {
	public static class CoreEnumerations {
		private static string[] _projectTypeStrings;
		private static string[] _gameControllerTypeStrings;
		
		static CoreEnumerations(){ Initialize(); }
		
		public static string ProjectTypeToString(ProjectType projectType){
			return _projectTypeStrings[(int)projectType];
		}
		
		public static string GameControllerTypeToString(GameControllerType gameControllerType){
			return _gameControllerTypeStrings[(int)gameControllerType];
		}
		
		private static void Initialize(){
			_projectTypeStrings = Enum.GetNames(typeof(ProjectType));
			_gameControllerTypeStrings = Enum.GetNames(typeof(GameControllerType));
		}
	}
}
