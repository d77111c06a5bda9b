/*
 * Only logs an error when started; the component has no other behaviour.
 */
namespace KeyboardAndMouseExample
{
	using UnityEngine;
	using InControl;


	public class CubeController : MonoBehaviour
	{
		void Start()
		{
			Debug.LogError( "Custom profiles are now deprecated. This example is left blank to prevent errors when importing new versions of InControl." );
		}
	}
}
