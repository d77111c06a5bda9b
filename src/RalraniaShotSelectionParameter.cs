/*
 * Passes the parameter name to AutocompleteStringParameter and adds nothing of its own.
 */
using VelveZo.JalriRix;

public class RalraniaShotSelectionParameter : AutocompleteStringParameter
{
    public RalraniaShotSelectionParameter(string paramName) : base(paramName)
    {
    }
}
