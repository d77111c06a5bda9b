/*
 * Abstract autocomplete string parameter adding nothing beyond its base constructor.
 */
using UnityEngine;

namespace VelveZo.JalriRix
{
    public abstract class CategorizedAutocompleteStringParameter : AutocompleteStringParameter
    {
        public CategorizedAutocompleteStringParameter(string paramName) : base(paramName)
        {

        }
    }
}
