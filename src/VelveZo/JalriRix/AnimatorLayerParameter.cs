/*
 * Autocomplete string parameter that reports string as its reference value type. It ignores any
 * reference value or reference parameter it is given.
 */
using System;

namespace VelveZo.JalriRix
{
    public class AnimatorLayerParameter : AutocompleteStringParameter, IAdaptableParameter
    {
        public AnimatorLayerParameter(string paramName) : base(paramName)
        {
        }

        public Type GetReferenceValueType()
        {
            return typeof(string);
        }

        public void OnSetReferenceValue(object o)
        {
        }

        public void OnSetReferenceParameter(Parameter param)
        {
        }
    }
}
