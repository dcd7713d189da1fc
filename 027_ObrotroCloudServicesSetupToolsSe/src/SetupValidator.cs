/*
 * Runs pre-install checks and returns one message per failed check, so an empty list means all
 * checks passed. On machines that report Windows version 6.3, it compares the hotfixes WMI lists
 * as installed with a required list, and builds link markup for the missing-hotfix message. It
 * then sends one GET to the given URL and compares the response's Date header with the local UTC
 * clock. Exceptions inside both checks are logged rather than thrown.
 */
namespace Obrotro.CloudServices.SetupTools.Setup
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Collections.Generic;
    using Obrotro.CloudServices.AgentFoundation.Common.Logging;
    using Obrotro.CloudServices.ConnectivityCheck;
    using Obrotro.CloudServices.SetupTools.Setup.Properties;
    using Obrotro.CloudServices.SetupTools;
    using ILogger = Obrotro.CloudServices.ConnectivityCheck.ILogger;

    internal sealed class SetupValidator
    {
        private readonly ILogger _logger;
        private static readonly String[] Required2012R2Hotfixes = { "KB2919355" };

        public SetupValidator(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException("logger");
        }

        /// <summary>
        /// The clock message is also logged here as an error. A failed request adds nothing,
        /// because the clock check returns an empty string in that case.
        /// </summary>
        public IList<string> Validate(string agentHubUrl)
        {
            var validationErrors = new List<string>();

            // The && short-circuits, so the WMI query runs only on version 6.3.
            if (IsWin2012R2() && !IsPrereqHotfixesInstalled(_logger))
            {
                string requiredHotFixes = string.Join(" ,", Required2012R2Hotfixes.Select(ToMsKbLink));
                validationErrors.Add(Resources.MissingHotfix(requiredHotFixes));
            }

            // Check whether the machine's date and time are highly skewed.
            var nonUtcTimeErrorMessage = CheckIsConnectorTimeOutOfSync(agentHubUrl);
            if (!string.IsNullOrEmpty(nonUtcTimeErrorMessage))
            {
                _logger.Error(nonUtcTimeErrorMessage);
                validationErrors.Add(nonUtcTimeErrorMessage);
            }

            return validationErrors;
        }

        /// <summary>
        /// Returns TimeOutOfSync when local UTC and the server's Date header differ by at least the
        /// allowed difference, otherwise an empty string. Duration() makes the gap absolute, so a
        /// clock that is ahead and one equally behind give the same result. A failed request or a
        /// header that can't be converted is logged and treated as in sync.
        /// </summary>
        private string CheckIsConnectorTimeOutOfSync(string agentHubUrl)
        {
            try
            {
                // This approximates the time used by the server
                DateTime serverDateTime;
                using (var httpClient = new HttpClient())
                {

                    _logger.Verbose($"Checking timeclock against: {agentHubUrl}");

                    // Adds TLS 1.1 and 1.2 to the protocols already enabled for the process. It
                    // runs before the request so that it applies to it.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    var response = httpClient.GetAsync(agentHubUrl,
                        HttpCompletionOption.ResponseHeadersRead).Result;

                    serverDateTime = Convert.ToDateTime(response.Headers.Date.ToString()).ToUniversalTime();
                    _logger.Verbose($"Server time: {response.Headers.Date}");
                }

                var connectorDateTime = DateTime.UtcNow;
                var interval = connectorDateTime.Subtract(serverDateTime).Duration();

                _logger.Verbose($"Allowed difference: {CwsDefaults.AllowedTimeDifferenceFromUtc.ToReadableString()}");
                _logger.Verbose($"Actual difference: {interval.ToReadableString()}");

                // The test is inclusive: a gap exactly equal to the allowed difference already
                // counts as out of sync.
                return interval >= CwsDefaults.AllowedTimeDifferenceFromUtc ? Resources.TimeOutOfSync : string.Empty;
            }
            catch (Exception ex)
            {
                _logger.Error($"Encountered an unexpected exception while determining connector TimeOutOfSync status with message: {ex.Message}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true when the list is empty or every ID appears in one WMI snapshot, and stops
        /// at the first missing ID. Any failure, including a WMI failure, is logged and returns
        /// false, so Validate then reports the hotfix as missing.
        /// </summary>
        private static bool IsPrereqHotfixesInstalled(ILogger logger)
        {
            try
            {
                if (Required2012R2Hotfixes == null || Required2012R2Hotfixes.Length == 0)
                {
                    return true;
                    // hotfixes are not required
                }

                var hotfixInformationList = GetHotfixInformationAll();

                foreach (var hotfix in Required2012R2Hotfixes)
                {
                    if (IsHotfixInstalled(hotfixInformationList, hotfix))
                    {
                        logger.Verbose($"Windows Server 2012 R2 RTM Prerequisite: {hotfix} IS Installed");
                    }
                    else
                    {
                        logger.Error($"Windows Server 2012 R2 RTM Prerequisite: {hotfix} is NOT Installed");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Error encountered checking for Prerequisite hotfixes: {ex.Message}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only major 6 and minor 3 are checked; the build number is ignored.
        /// </summary>
        private static bool IsWin2012R2()
        {
            return Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 3;
        }

        private static bool IsHotfixInstalled(IEnumerable<string> hotfixInfoList, string hotfixId)
        {
            return hotfixInfoList.Any(hotfixInfo =>
                hotfixInfo.Equals(hotfixId, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Reads the hotfix ID of each Win32_QuickFixEngineering instance; an instance without that
        /// property contributes null.
        /// </summary>
        private static System.Collections.Generic.List<string> GetHotfixInformationAll()
        {
            var allHotFixSelectQuery = new System.Management.SelectQuery("select * from Win32_QuickFixEngineering");
            var hotFixInformationList = new System.Collections.Generic.List<string>();
            using (var hotFixSearcher = new System.Management.ManagementObjectSearcher(allHotFixSelectQuery))
            {
                hotFixInformationList.AddRange(hotFixSearcher.Get().Cast<System.Management.ManagementBaseObject>().Select(
                        hotfix =>
                        {
                            return hotfix["hotfixid"]?.ToString();
                        }
                    ));
            }
            return hotFixInformationList;
        }

        /// <summary>
        /// Wraps a hotfix ID in bracketed link markup whose target ends in the number after "kb".
        /// For KB2919355, the lowercase split on "kb" gives two parts, "" and "2919355", so the
        /// number is used. An ID with no "kb", or with it twice, gives one or three parts, and the
        /// whole ID is used instead. Null or empty input returns an empty string.
        /// </summary>
        private static string ToMsKbLink(string hotfix)
        {
            if (string.IsNullOrEmpty(hotfix))
            {
                return string.Empty;
            }

            string url = @"[a href='https://support.microsoft.com/en-us/kb/";
            var hotfixSegments = hotfix.ToLower().Split(new[] { "kb" }, StringSplitOptions.None);
            url += hotfixSegments.Length == 2 ? hotfixSegments[1] : hotfix;
            url = $@"{url}']{hotfix}[/a]";

            return url;
        }
    }
}
