/*
 * Drives one player's cube from an assigned input device. With no device it shows translucent
 * white; otherwise it colours the cube by the held action button and rotates it by the device's
 * direction.
 */
namespace MultiplayerBasicExample
{
	using UnityEngine;
	using InControl;

	public class Player : MonoBehaviour
	{
		/// <summary>
		/// Assigned from outside; while it is null, Update reads no input and only sets the
		/// translucent colour.
		/// </summary>
		public InputDevice Device { get; set; }

		Renderer cachedRenderer;


		void Start()
		{
			cachedRenderer = GetComponent<Renderer>();
		}

	
		void Update()
		{
			if (Device == null)
			{
				cachedRenderer.material.color = new Color( 1.0f, 1.0f, 1.0f, 0.2f );
				return;
			}
			
			cachedRenderer.material.color = GetColorFromInput();
			
			transform.Rotate( Vector3.down, 500.0f * Time.deltaTime * Device.Direction.X, Space.World );
			transform.Rotate( Vector3.right, 500.0f * Time.deltaTime * Device.Direction.Y, Space.World );
		}


		/// <summary>
		/// Buttons are tested in order 1 to 4, so the first held one wins; Action2 and Action3 held
		/// together give red, and none held gives white.
		/// </summary>
		Color GetColorFromInput()
		{
			if (Device.Action1)
			{
				return Color.green;
			}

			if (Device.Action2)
			{
				return Color.red;
			}
			
			if (Device.Action3)
			{
				return Color.blue;
			}

			if (Device.Action4)
			{
				return Color.yellow;
			}

			return Color.white;
		}
	}
}
