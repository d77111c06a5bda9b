/*
 * An autocomplete string parameter that also carries a list of strings; the setter keeps the
 * caller's list itself rather than a copy.
 */
using System.Collections.Generic;

namespace VelveZo.JalriRix
{
    public class StringnumParameter : AutocompleteStringParameter {

        private List<string>    _values = new List<string>();

        public StringnumParameter(string paramName) : base(paramName) {
             
        }

        public List<string> values {
            get { return _values; }
            set {
                _values = value;
            }
        }
    }
}
