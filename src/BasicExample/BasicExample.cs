/*
 * Each frame, spins this object about world axes with the active controller's left stick and tints
 * its material from two action buttons.
 */
namespace BasicExample
{
	using UnityEngine;
	using InControl;


	public class BasicExample : MonoBehaviour
	{
		void Update()
		{
			var inputDevice = InputManager.ActiveDevice;
			
			// The turn rate is 500 degrees per second at full deflection; a stick X of 0.5 over a
			// 0.02 s frame turns 5 degrees.
			transform.Rotate( Vector3.down, 500.0f * Time.deltaTime * inputDevice.LeftStickX, Space.World );
			transform.Rotate( Vector3.right, 500.0f * Time.deltaTime * inputDevice.LeftStickY, Space.World );

			var colorA = inputDevice.Action1.IsPressed ? Color.red : Color.white;
			var colorB = inputDevice.Action2.IsPressed ? Color.green : Color.white;
			GetComponent<Renderer>().material.color = Color.Lerp( colorA, colorB, 0.5f );
		}
	}
}
