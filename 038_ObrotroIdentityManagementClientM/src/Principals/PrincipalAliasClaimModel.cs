/*
 * A name and value pair attached to a principal alias.
 */
namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    public sealed class PrincipalAliasClaimModel
    {
	    public string name { get; set; }

	    public string value { get; set; }
    }
}
