/*
 * Wraps a single principal under the principal property.
 */
namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    public sealed class GetPrincipalResultModel
    {
        public PrincipalResultModel principal { get; set; }
    }
}
