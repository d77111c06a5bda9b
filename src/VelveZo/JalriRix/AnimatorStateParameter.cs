/*
 * Autocomplete string parameter that reports char as its reference value type. It does nothing
 * with reference values or reference parameters passed to it.
 */
using System;

namespace VelveZo.JalriRix
{
    public class AnimatorStateParameter : AutocompleteStringParameter, IAdaptableParameter
    {
        public AnimatorStateParameter(string paramName) : base(paramName)
        {
        }

        public Type GetReferenceValueType()
        {
            return typeof(char);
        }

        public void OnSetReferenceValue(object o)
        {
        }

        public void OnSetReferenceParameter(Parameter param)
        {
        }
    }
}
