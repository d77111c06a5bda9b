/*
 * Abstract base for string parameters that offer completions. It holds a list of completion values
 * and a second list for display, both empty until a subclass fills them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.JalriRix
{
    public abstract class AutocompleteStringParameter : StringParameter
    {
        public AutocompleteStringParameter(string paramName) : base(paramName)
        {
            
        }

        private bool _initialized;

        protected List<string> _completions = new List<string>();
        protected List<string> _displayCompletions = new List<string>();
    }
}
