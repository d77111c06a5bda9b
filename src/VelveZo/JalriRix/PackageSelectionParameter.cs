/*
 * A CategorizedAutocompleteStringParameter subtype whose only addition is a constructor that
 * passes the name on.
 */
namespace VelveZo.JalriRix {
    public class PackageSelectionParameter : CategorizedAutocompleteStringParameter {

        public PackageSelectionParameter(string paramName) : base(paramName) {
             
        }
    }
}
