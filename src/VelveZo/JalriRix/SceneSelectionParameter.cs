/*
 * An AutocompleteStringParameter subtype whose only addition is a constructor that passes the name
 * on.
 */
namespace VelveZo.JalriRix
{
    public class SceneSelectionParameter : AutocompleteStringParameter {

        public SceneSelectionParameter(string paramName) : base(paramName) {
             
        }
    }
}
