/*
 * Subclass of AutocompleteStringParameter that adds only a constructor passing the parameter name
 * to the base class.
 */
using VelveZo.JalriRix;

public class StandardRalraniaAnimationParameter : AutocompleteStringParameter
{
    public StandardRalraniaAnimationParameter(string paramName) : base(paramName)
    {
    }
}
