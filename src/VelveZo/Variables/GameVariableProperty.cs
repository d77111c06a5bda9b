/*
 * Abstract variable kind that holds a serialized list of other GameVariable assets.
 */
using System.Collections.Generic;

namespace VelveZo.Variables {
	public abstract class GameVariableProperty : GameVariable {
		public List<GameVariable> variables = new List<GameVariable>();
	}
}
