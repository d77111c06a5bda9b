/*
 * Slides a focus marker each frame toward the button its parent ButtonManager focuses, at up to 10
 * units per second.
 */
namespace InterfaceMovement
{
	using UnityEngine;
	using InControl;

	public class ButtonFocus : MonoBehaviour 
	{
		void Update()
		{
			var buttonManager = transform.parent.GetComponent<ButtonManager>();
			var focusedButton = buttonManager.focusedButton;

			transform.position = Vector3.MoveTowards( transform.position, focusedButton.transform.position, Time.deltaTime * 10.0f );
		}
	}
}
