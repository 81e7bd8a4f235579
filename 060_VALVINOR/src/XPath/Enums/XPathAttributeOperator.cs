/*
 * Attribute comparison operators. Each Display Name is a literal such as "=" or "starts-with" with
 * no ResourceType, so GetName returns it unchanged.
 */
using System.ComponentModel.DataAnnotations;

namespace VALVINOR.XPath.Enums
{
    public enum XPathAttributeOperator
    {
        [Display(Name = "=")]
        Equal,

        [Display(Name = "!=")]
        NotEqual,

        [Display(Name = "contains")]
        Contains,

        [Display(Name = "not-contains")]
        NotContains,

        [Display(Name = "starts-with")]
        StartsWith,

        [Display(Name = "ends-with")]
        EndsWith
    }
}
