/*
 * Checks a directory application configuration by running an external PowerShell script with the
 * client id and secret as named parameters. The run is treated as successful unless it throws. Any
 * exception is turned into a failed result carrying the exception message. The fixed label fills
 * the target, label and name fields of the result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.ConnectivityCheck.Causes;

namespace Obrotro.CloudServices.ConnectivityCheck.Checks
{
    public class ActiveDirectoryConfigCheck : IConnectivityCheck
    {
        private const string activeDirectoryConfigCheckLabel = "AD Misconfig";

        public static string Label => activeDirectoryConfigCheckLabel;

        private readonly string _clientId;

        private readonly string _clientSecret;

        private readonly string _script;

        public ActiveDirectoryConfigCheck(string clientId, string clientsecret, string scriptPath)
        {
            _clientId = clientId;
            _clientSecret = clientsecret;
            _script = scriptPath;

        }

        /// <summary>
        /// The script's returned string is ignored, so only the presence or absence of an exception
        /// decides the outcome.
        /// </summary>
        public async Task<ConnectivityCheckResult> ExecuteAsync(CancellationToken cancellationToken)
        {
            try
            {
                await ValidateActiveDirectoryConfig().ConfigureAwait(false); 

                return ConnectivityCheckResult.Success(activeDirectoryConfigCheckLabel, activeDirectoryConfigCheckLabel, activeDirectoryConfigCheckLabel);

            }
            catch (Exception ex)
            {
                // Catching every exception keeps script errors from escaping to callers, and
                // ex.Message becomes the failure explanation.
                return ConnectivityCheckResult.Failure(activeDirectoryConfigCheckLabel, activeDirectoryConfigCheckLabel, activeDirectoryConfigCheckLabel, new ExpectationFailureCause(ex.Message));
            }
        }

        private async Task<string> ValidateActiveDirectoryConfig()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "clientId", _clientId },
                { "clientSecret", _clientSecret }
            };
            // Task.Run moves the synchronous script call onto a thread-pool thread so the caller's
            // thread is not blocked while the script runs.
            return await Task.Run(() => PowerShellRunner.InvokePSScript(_script, parameters)).ConfigureAwait(false);
        }
    }
}
