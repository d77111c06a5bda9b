/*
 * Fades a menu button's alpha toward 1 while its parent ButtonManager focuses it and toward 0.5
 * otherwise; that manager follows the four neighbour links to move focus.
 */
namespace InterfaceMovement
{
	using UnityEngine;

	public class Button : MonoBehaviour 
	{
		public Button up;
		public Button down;
		public Button left;
		public Button right;

		Renderer cachedRenderer;
	
		void Start()
		{
			cachedRenderer = GetComponent<Renderer>();
		}

		void Update()
		{
			var buttonManager = transform.parent.GetComponent<ButtonManager>();
			var isFocusedButton = buttonManager.focusedButton == this;
		
			var color = cachedRenderer.material.color;
			// Alpha changes by at most 3 per second, so the 0.5 step between the two levels takes
			// about a sixth of a second.
			color.a = Mathf.MoveTowards( color.a, isFocusedButton ? 1.0f : 0.5f, Time.deltaTime * 3.0f );
			cachedRenderer.material.color = color;
		}
	}
}
