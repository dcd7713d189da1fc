/*
 * Rollout status of one connector during maintenance: customer, id and FQDN, upgrade and
 * connection status, last upgrade and contact times, current component versions, and a failure
 * reason and message.
 */
using System;
using System.Globalization;

namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    public sealed class MaintenanceRolloutDetailsModel
    {
        public string CustomerId { get; set; }
        public string Id { get; set; }
        public string Fqdn { get; set; }
        public string UpgradingStatus { get; set; }
        /// <summary>
        /// Both dates are nullable, so a connector never upgraded or never contacted serializes
        /// them as null.
        /// </summary>
        public DateTime? LastUpgradeDate { get; set; }
        public DateTime? LastContactDate { get; set; }
        public string Status { get; set; }
        public string CurrentBootstrapper{ get; set; }
        public string CurrentComponents { get; set; }
        public string CurrentPrerequisitesVersion { get; set; }
        public string FailedUpgradeReason { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// `ParseExact` uses the fixed format `M/dd/yyyy h:mm:ss tt` and en-US, so results do not
        /// depend on the machine's culture. `M` accepts one or two month digits, but `dd` needs two
        /// day digits. `h` with `tt` is 12-hour time, so "12:20:38 PM" is hour 12 and "11:43:10 AM"
        /// is hour 11.
        /// </summary>
        internal static MaintenanceRolloutDetailsModel Sample
        {
            get
            {
                return new MaintenanceRolloutDetailsModel
                {
                    CustomerId = "samplecustomer",
                    Id = "a9f9f8bd-e2e3-44c2-8c64-df9b727c12dd",
                    Fqdn = "samplecustomer.example",
                    UpgradingStatus = "Upgraded",
                    CurrentBootstrapper = "5.106.0.18229",
                    CurrentComponents = "4.192.0.19480",
                    CurrentPrerequisitesVersion = "1.3.0.19480",
                    FailedUpgradeReason = "DownloadFailed",
                    LastContactDate =  DateTime.ParseExact("4/16/2019 11:43:10 AM", "M/dd/yyyy h:mm:ss tt", new CultureInfo("en-US")),
                    LastUpgradeDate =  DateTime.ParseExact("4/13/2019 12:20:38 PM", "M/dd/yyyy h:mm:ss tt", new CultureInfo("en-US")),
                    Status = "Connected",
                    Message = "error 1603"
                };
            }
        }
    }
}
