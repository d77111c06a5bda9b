/*
 * Moves menu focus between linked Button objects from the active device's direction input. That
 * input passes through a two-axis control whose direction states turn on past 0.5, and each new
 * press moves focus one link.
 */
namespace InterfaceMovement
{
	using UnityEngine;
	using InControl;

	public class ButtonManager : MonoBehaviour
	{
		public Button focusedButton;

		TwoAxisInputControl filteredDirection;

	
		void Awake()
		{
			filteredDirection = new TwoAxisInputControl();
			// A direction counts as pressed only once its axis passes 0.5, so small stick drift
			// does not move focus.
			filteredDirection.StateThreshold = 0.5f;
		}
		
	
		void Update()
		{
			var inputDevice = InputManager.ActiveDevice;

			filteredDirection.Filter( inputDevice.Direction, Time.deltaTime );

			if (filteredDirection.Left.WasRepeated)
			{
				Debug.Log( "!!!" );
			}

			// These checks run in sequence against the updated focusedButton, so up and right
			// pressed in one frame move up, then right from that new button.
			if (filteredDirection.Up.WasPressed)
			{
				MoveFocusTo( focusedButton.up );
			}

			if (filteredDirection.Down.WasPressed)
			{
				MoveFocusTo( focusedButton.down );
			}

			if (filteredDirection.Left.WasPressed)
			{
				MoveFocusTo( focusedButton.left );
			}

			if (filteredDirection.Right.WasPressed)
			{
				MoveFocusTo( focusedButton.right );
			}
		}

			
		/// <summary>
		/// A missing neighbour link leaves focus where it is, so movement stops at the edges of the
		/// layout.
		/// </summary>
		void MoveFocusTo( Button newFocusedButton )
		{
			if (newFocusedButton != null)
			{
				focusedButton = newFocusedButton;
			}
		}
	}
}
