/*
 * Outcome of a CIP client test, given as a single Success flag.
 */
namespace Obrotro.IdentityManagement.Client.Models.CipClients
{
    public sealed class CipClientTestResult
    {
        public bool Success { get; set; }
    }
}
