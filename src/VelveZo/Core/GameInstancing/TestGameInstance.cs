using VelveZo.Save;

namespace VelveZo.Core.GameInstancing
{    
    /// <summary>
    /// Handles TEST version of GameController.
    /// </summary>
	public class TestGameInstance : GameInstance
	{
        /// <summary>
        /// A null save becomes a fresh SaveData in the base constructor.
        /// </summary>
        public TestGameInstance(SaveData data) : base(data) { }
        public TestGameInstance()                           : base() { }
	}
}
