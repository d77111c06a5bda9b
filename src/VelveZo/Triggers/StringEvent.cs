/*
 * Closes GenericEvent over string, giving string events a concrete serializable class.
 */
using UnityEngine;

namespace VelveZo.Triggers
{
	[System.Serializable]
	public class StringEvent : GenericEvent<string>
	{
	}
}
