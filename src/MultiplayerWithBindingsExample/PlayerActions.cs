/*
 * Builds one player's four coloured-button actions and four left-stick direction actions. It then
 * joins the directions into a single two-axis Rotate action that is read from the player's device.
 */
namespace MultiplayerWithBindingsExample
{
	using InControl;

	/// <summary>
	/// The actions of one player, bound to the controls of the player's device.
	/// </summary>
	public class PlayerActions : PlayerActionSet
	{
		public PlayerAction Green;
		public PlayerAction Red;
		public PlayerAction Blue;
		public PlayerAction Yellow;
		public PlayerAction Left;
		public PlayerAction Right;
		public PlayerAction Up;
		public PlayerAction Down;
		public PlayerTwoAxisAction Rotate;


		public PlayerActions()
		{
			Green = CreatePlayerAction( "Green" );
			Red = CreatePlayerAction( "Red" );
			Blue = CreatePlayerAction( "Blue" );
			Yellow = CreatePlayerAction( "Yellow" );
			Left = CreatePlayerAction( "Left" );
			Right = CreatePlayerAction( "Right" );
			Up = CreatePlayerAction( "Up" );
			Down = CreatePlayerAction( "Down" );
			// The arguments go negative X, positive X, negative Y, positive Y, which is why Down
			// comes before Up.
			Rotate = CreateTwoAxisPlayerAction( Left, Right, Down, Up );

			// No key bindings are added here, so by default these actions follow the player's
			// device alone.
			Green.AddDefaultBinding( InputControlType.Action1 );
			Red.AddDefaultBinding( InputControlType.Action2 );
			Blue.AddDefaultBinding( InputControlType.Action3 );
			Yellow.AddDefaultBinding( InputControlType.Action4 );
			Left.AddDefaultBinding( InputControlType.LeftStickLeft );
			Right.AddDefaultBinding( InputControlType.LeftStickRight );
			Up.AddDefaultBinding( InputControlType.LeftStickUp );
			Down.AddDefaultBinding( InputControlType.LeftStickDown );
		}
	}
}
