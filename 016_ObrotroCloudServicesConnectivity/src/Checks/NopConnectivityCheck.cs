/*
 * A check that succeeds at once, reporting only its name with empty target and label, and ignoring
 * the cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ConnectivityCheck.Checks
{
    public class NopConnectivityCheck : IConnectivityCheck
    {
        public NopConnectivityCheck(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Task<ConnectivityCheckResult> ExecuteAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(ConnectivityCheckResult.Success(string.Empty, string.Empty, Name));
        }
    }
}
