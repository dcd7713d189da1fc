/*
 * Lists the expiry modes for a long-lived token; NotConfigured is value 0, so it is the default.
 */
namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public enum LongLivedTokenExpiryTypes
    {
        NotConfigured,
        Absolute,
        Sliding
    }
}
