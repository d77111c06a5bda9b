/*
 * Closes GenericReceiver over string, giving string inputs a concrete class.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VelveZo.Triggers
{
	public class StringReceiver : GenericReceiver<string>
	{
	}
}
