/*
 * Autocomplete string parameter adding nothing beyond its base constructor.
 */
namespace VelveZo.JalriRix
{
    public class CharacterSelectionParameter : AutocompleteStringParameter
    {
        public CharacterSelectionParameter(string paramName) : base(paramName)
        {
            
        }
    }
}
