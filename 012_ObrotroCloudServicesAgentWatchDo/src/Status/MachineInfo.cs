/*
 * Collects hardware and operating system facts about the local computer and sends them once to
 * AgentHub after a startup delay. ReportOnStartup waits, reads the customer and edge server ids
 * from registry settings, builds the model with GetMachineInfo, then runs UploadMachineInfo under
 * a Polly policy that retries once on errors that TransientErrorDetector.Default reports as
 * transient. Cancellation ends the report quietly, and other failures are logged rather than
 * rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent.Retry;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Newtonsoft.Json;
using Polly;

namespace Obrotro.CloudServices.AgentWatchDog.Status
{
    public class MachineInfo
    {
        /// <summary>
        /// After watchdog service started, uploads the machine info once to AgentHub
        /// </summary>
        public static async Task ReportOnStartup(IServiceClientFactory serviceClientFactory, IAgentWatchDogSettings settings, ILogContext trace, 
            CancellationToken cancellation = default(CancellationToken), Func<string, object> systemInfoLookup = null, int initialDelayMS = 35000)
        {
            // Both ids start empty so the error log in the catch block can still be written when a
            // failure happens before the settings are read.
            string customerId = string.Empty;
            string edgeServerId = string.Empty;
            try
            {
                // Retry logic begin -------------------------------------------------------------
                // Add exponential back off with randomness to prevent all the agents throttling at the same time
                await Task.Delay(initialDelayMS, cancellation).ConfigureAwait(false);
                
                customerId = settings.RegistrySettings.CustomerName; 
                edgeServerId = settings.RegistrySettings.EdgeServerId;
                // Gathering happens inside the try block, so a WMI failure is logged by the
                // general catch block and no upload is attempted.
                var machineInfo = GetMachineInfo(systemInfoLookup);
                // The backoff starts from the same value as the startup delay and is capped at 60
                // minutes.
                var delay = new ExponentialBackoffDelay(
                    TimeSpan.FromMilliseconds(initialDelayMS), TimeSpan.FromMinutes(60));
                // A retry count of 1 allows at most two upload attempts, and each retry is logged
                // with its wait time. A non-transient exception skips the retry and goes straight
                // to the general catch block.
                var waitAndRetryPolicy= Policy
                    .Handle<Exception>(e => TransientErrorDetector.Default.IsTransient(e))
                    .WaitAndRetryAsync(1, 
                        retryAttempt => delay.GetDelay(retryAttempt), 
                        (exception, timeSpan) => trace.Log.Error($"Retry executing UploadMachineInfo timeSpan={timeSpan} " + 
                                                                 "message=" + exception.GetBaseException().Message));
                // The cancellation token is passed through the policy, so both the retry wait and
                // the upload call can be cancelled.
                await waitAndRetryPolicy.ExecuteAsync(cancellationToken => UploadMachineInfo(edgeServerId, machineInfo, trace, serviceClientFactory, cancellationToken), cancellation).ConfigureAwait(false);
                // Retry logic end -------------------------------------------------------------
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // The whole exception is logged, not only its message, and the customer id may
                // still be empty here.
                trace.Log.Error($"MachineInfo.StartReport: EdgeServer {edgeServerId} for Customer {customerId}" +
                                $" could not upload machine info to AgentHub {e}");
            }
        }
        
        /// <summary>
        /// Logs the model as JSON, then sends it to AgentHub with a client created for this attempt
        /// and disposed afterwards, so a retry works with a new client.
        /// </summary>
        private static async Task UploadMachineInfo(string edgeServerId, EdgeServerMachineInfoModel machineInfo, ILogContext trace, 
            IServiceClientFactory serviceClientFactory, CancellationToken cancellationToken)
        {
            trace.Log.Information("MachineInfo.StartReport: EdgeServer {0} Uploading machine info to AgentHub - {1}", edgeServerId, JsonConvert.SerializeObject(machineInfo));
            using (IAgentHubClient agentHubClient = serviceClientFactory.CreateAgentHubClient())
            {
                await agentHubClient.UpdateMachineInfoAsync(edgeServerId, machineInfo, cancellationToken).ConfigureAwait(false);
                trace.Log.Information("MachineInfo.StartReport: EdgeServer " + edgeServerId + " Finished uploading machine info to AgentHub");
            }
        }

        /// <summary>
        /// A supplied lookup replaces the WMI query, so the model can be built without touching the
        /// machine.
        /// </summary>
        private static EdgeServerMachineInfoModel GetMachineInfo(Func<string, object> systemInfoLookup = null)
        {
            if (systemInfoLookup == null)
            {
                // Binds to the single Win32_ComputerSystem instance whose Name matches this
                // computer's name.
                var computerSystemMO = new ManagementObject(@"ROOT\CIMV2:Win32_ComputerSystem.Name='" + Environment.MachineName + "'");        
                systemInfoLookup = (key) => computerSystemMO.Properties[key].Value;
            }

            // A missing string value stays null. Missing numbers become 0, except the time zone,
            // which becomes -1, and missing flags become false. For example, a null
            // TotalPhysicalMemory gives 0 bytes. DomainInfo holds one entry that maps the domain
            // name to its numeric role.
            var machineInfo = new EdgeServerMachineInfoModel()
            {
                Name = systemInfoLookup("Name")?.ToString(),
                Caption = systemInfoLookup("Caption")?.ToString(),
                Description = systemInfoLookup("Description")?.ToString(),
                Manufacturer = systemInfoLookup("Manufacturer")?.ToString(), 
                Model = systemInfoLookup("Model")?.ToString(), 
                SystemFamily = systemInfoLookup("SystemFamily")?.ToString(), // Dell XPS 8930
                // Either BIOS model number (such as "810A") 
                // or OEM-specified stock-keeping unit (SKU) number (such as "To be filled by O.E.M.").
                // Generally corresponding to CILM/PCSKUNumber
                SystemSkuNumber = systemInfoLookup("SystemSKUNumber")?.ToString(),
                //  Indicates the hardware and software configuration of a machine as either an 
                //  enterprise server, a desktop machine, or a mobile (laptop) machine
                PcSystemType = Convert.ToUInt16(systemInfoLookup("PCSystemTypeEx") ?? 0),
                SystemType = systemInfoLookup("SystemType")?.ToString(),
                DnsHostName = systemInfoLookup("DNSHostName")?.ToString(),
                CurrentTimeZone = Convert.ToInt16(systemInfoLookup("CurrentTimeZone") ?? -1),
                DaylightInEffect = Convert.ToBoolean(systemInfoLookup("DaylightInEffect") ?? false),
                NumberOfLogicalProcessors = Convert.ToUInt32(systemInfoLookup("NumberOfLogicalProcessors") ?? 0),
                NumberOfProcessors = Convert.ToUInt32(systemInfoLookup("NumberOfProcessors") ?? 0),
                HypervisorPresent = Convert.ToBoolean(systemInfoLookup("HypervisorPresent") ?? false),
                TotalPhysicalMemoryBytes = Convert.ToUInt64(systemInfoLookup("TotalPhysicalMemory") ?? 0),
                DomainInfo = new Dictionary<string, ushort>
                {
                    { systemInfoLookup("Domain")?.ToString(), 
                        Convert.ToUInt16(systemInfoLookup("DomainRole") ?? 0) }
                }
            };
            return machineInfo;
        }
    }
}
