/*
 * Shows the same cube as the device-based player, but input comes through a PlayerActions set. It
 * rotates by the Rotate action and colours by the first held colour action, and this component
 * destroys the set when it is disabled.
 */
namespace MultiplayerWithBindingsExample
{
	using UnityEngine;
	using InControl;

	public class Player : MonoBehaviour
	{
		public PlayerActions Actions { get; set; }
		
		Renderer cachedRenderer;


		/// <summary>
		/// Releases the bound action set when the component is disabled, if one was assigned.
		/// </summary>
		void OnDisable()
		{
			if (Actions != null)
			{
				Actions.Destroy();
			}
		}


		void Start()
		{
			cachedRenderer = GetComponent<Renderer>();
		}

	
		void Update()
		{
			if (Actions == null)
			{
				cachedRenderer.material.color = new Color( 1.0f, 1.0f, 1.0f, 0.2f );
				return;
			}
			
			cachedRenderer.material.color = GetColorFromInput();
			
			transform.Rotate( Vector3.down, 500.0f * Time.deltaTime * Actions.Rotate.X, Space.World );
			transform.Rotate( Vector3.right, 500.0f * Time.deltaTime * Actions.Rotate.Y, Space.World );
		}


		/// <summary>
		/// Green, red, blue and yellow are checked in that order, so the first held action decides
		/// the colour, and white means none is held.
		/// </summary>
		Color GetColorFromInput()
		{
			if (Actions.Green)
			{
				return Color.green;
			}

			if (Actions.Red)
			{
				return Color.red;
			}
			
			if (Actions.Blue)
			{
				return Color.blue;
			}

			if (Actions.Yellow)
			{
				return Color.yellow;
			}

			return Color.white;
		}
	}
}
