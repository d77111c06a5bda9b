namespace VelveZo.Core
{
	/// <summary>
	/// Each name is the name of a GameController type; GameManager creates the one it is set to.
	/// Values run 0, 1, 2 without gaps (CoreEnumerations relies on that).
	/// </summary>
	public enum GameControllerType
	{
		RalraniaGameController
	}
}
