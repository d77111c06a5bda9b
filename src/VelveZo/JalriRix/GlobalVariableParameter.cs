/*
 * Four concrete parameters for bool, int, string and float share one abstract base built on
 * CategorizedAutocompleteStringParameter, and each differs only in the Type its _typeFilter
 * override returns.
 */
using System;
using VelveZo.JSONUtility;

namespace VelveZo.JalriRix {
	public class GlobalVariableBoolParameter : GlobalVariableParameter {
		public GlobalVariableBoolParameter(string paramName) : base(paramName) {
			
		}
		
		protected override Type _typeFilter {
			get { return typeof(bool); }
		}
	}
	
	public class GlobalVariableIntParameter : GlobalVariableParameter {
		public GlobalVariableIntParameter(string paramName) : base(paramName) {
			
		}
		
		protected override Type _typeFilter {
			get { return typeof(int); }
		}
	}
	
	public class GlobalVariableStringParameter : GlobalVariableParameter {
		public GlobalVariableStringParameter(string paramName) : base(paramName) {
			
		}
		
		protected override Type _typeFilter {
			get { return typeof(string); }
		}
	}
	
	public class GlobalVariableFloatParameter : GlobalVariableParameter {
		public GlobalVariableFloatParameter(string paramName) : base(paramName) {
			
		}
		
		protected override Type _typeFilter {
			get { return typeof(float); }
		}
	}

	public abstract class GlobalVariableParameter : CategorizedAutocompleteStringParameter {
		public GlobalVariableParameter(string paramName) : base(paramName) {

		}

		/// <summary>
		/// Abstract, so the base cannot be created directly; a new variable kind needs its own
		/// subclass that returns its Type here, as the four above do.
		/// </summary>
		protected abstract Type _typeFilter { get; }
	}
}
