/*
 * Ranks a check result as critical or as a warning.
 */
namespace Obrotro.CloudServices.ConnectivityCheck.Contracts
{
    public enum Severity
    {
        Critical,
        Warning
    }
}
