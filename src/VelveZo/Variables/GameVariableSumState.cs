/*
 * Declares an empty class with no fields or methods.
 */
using UnityEngine;

namespace VelveZo.Variables {
	public class GameVariableSumState {
	}
}
