/*
 * Receives typed request messages over WCF, hands each one to a handler chosen by its Type string,
 * and returns a reply Message whose Payload is usually JSON. Most handlers follow the same steps:
 * deserialize the payload, call the privileged or recovery command client through WcfRetry with
 * the configured retry count and base delay, then serialize the result. Failures are logged and
 * turned into an error payload, or the request is echoed back. Health data requests go to the
 * shared health data service queue, and the instance keeps the last queued request id so a repeat
 * of the same id is not queued twice. Restoring a package bundle runs in order: download, registry
 * lookup of the bundle's quiet uninstall string, extraction of the quoted path, and a privileged
 * file copy to that path.
 */
namespace Obrotro.CloudServices.AgentWatchDog.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.ServiceProcess;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    using Obrotro.CloudServices.AgentFoundation.Common.Clients;
    using Obrotro.CloudServices.AgentFoundation.Common.Install;
    using Obrotro.CloudServices.AgentFoundation.Common.Logging;
    using Obrotro.CloudServices.AgentFoundation.Common.Models;
    using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
    using Obrotro.CloudServices.AgentFoundation.Common.Registry;
    using Obrotro.CloudServices.AgentFoundation.Common.Tools;
    using Obrotro.CloudServices.AgentFoundation.Contracts;
    using Obrotro.CloudServices.AgentHub.ApiClient;
    using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
    using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
    using Obrotro.CloudServices.AgentWatchDog.AutoUpdate;
    using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
    using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download;
    using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits;
    using Obrotro.CloudServices.AgentWatchDog.Properties;
    using Obrotro.CloudServices.AgentWatchDog.Proxy;
    using Obrotro.CloudServices.AgentWatchDog.Settings;
    using Obrotro.CloudServices.AgentWatchDog.Tools;
    using Obrotro.CloudServices.AgentWatchDog.Wcf;
    using Obrotro.CloudServices.WindowsInstaller.Tools;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using AgentRegistryWrap = Obrotro.CloudServices.AgentFoundation.Common.Registry.RegistryWrap;
    using AgentRegistryWrapFactory = Obrotro.CloudServices.AgentFoundation.Common.Registry.RegistryFactory;
    using HealthDataTypeModel = Obrotro.CloudServices.AgentHub.ApiClient.HealthData.HealthDataTypeModel;
    using ServiceStartupType = Obrotro.CloudServices.AgentFoundation.Common.Models.ServiceStartupType;
    using ServiceStatusType = Obrotro.CloudServices.AgentFoundation.Common.Models.ServiceStatusType;
    using MsiOperation = Obrotro.CloudServices.AgentFoundation.Common.Models.MsiOperation;
    using BundleOperation = Obrotro.CloudServices.AgentFoundation.Common.Models.BundleOperation;
    using ProxyModel = Obrotro.CloudServices.AgentHub.ApiClient.ProxyModel;
    using HealthDataType = Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData.HealthDataType;

    /// <summary>Watchdog Service WCF behaviors</summary>
    [ErrorHandlingBehavior]
    public sealed class AgentService : IAgentService
    {
        /// <summary>
        /// Log and transaction scope used by every handler; DownloadPackage also passes it to the
        /// download and authentication managers.
        /// </summary>
        private readonly ILogContext _logContext;

        /// <summary>
        /// Supplies WcfRetries and WcfBaseDelaysInSecs to every WcfRetry call, and is handed to the
        /// DownloadManager built for a package restore.
        /// </summary>
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Its RegistrySettings switch off on-demand health data collection and are given to the
        /// AuthenticationManager used for downloads.
        /// </summary>
        private readonly IAgentWatchDogSettings _agentWatchDogSettings;

        /// <summary>
        /// Used only when DownloadPackage builds a DownloadManager.
        /// </summary>
        private readonly IBitsBackgroundCopyManagerWrapperFactory _bitsFactory;

        /// <summary>
        /// Queue for health data jobs; GetAsyncHealthData asks CanEnqueue before calling Enqueue.
        /// </summary>
        private readonly IHealthDataService _healthDataService;
        
        /// <summary>
        /// Carries the service, MSI, bundle, registry, file system and event viewer operations that
        /// this class only forwards.
        /// </summary>
        private readonly IPrivilegedCmdClient _privilegedCmdClient;

        /// <summary>
        /// Carries the restart and service host recreation operations.
        /// </summary>
        private readonly IRecoveryCmdClient _recoveryCmdClient;

        /// <summary>
        /// Request id of the last health data job that was actually enqueued. It is set only after
        /// a successful Enqueue, so a rejected request never replaces it.
        /// </summary>
        private string _lastRequestId;      // Track Last Request Id

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logContext">log context</param>
        /// <param name="configuration">Configuration section</param>
        /// <param name="agentWatchDogSettings">Agent watchdog settings</param>
        /// <param name="factory">Bits factory</param>
        /// <param name="healthDataService">Health Data service</param>
        /// <param name="privilegedCmdClient">privileged command client</param>
        /// <param name="recoveryCmdClient">recovery command client</param>
        public AgentService(
            ILogContext logContext,
            IConfiguration configuration,
            IAgentWatchDogSettings agentWatchDogSettings,
            IBitsBackgroundCopyManagerWrapperFactory factory,
            IHealthDataService healthDataService,
            IPrivilegedCmdClient privilegedCmdClient,
            IRecoveryCmdClient recoveryCmdClient)
        {
            // Every dependency is required; a null argument throws ArgumentNullException naming
            // that parameter.
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _agentWatchDogSettings = agentWatchDogSettings ?? throw new ArgumentNullException(nameof(agentWatchDogSettings));
            _bitsFactory = factory ?? throw new ArgumentNullException(nameof(factory));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _healthDataService = healthDataService ?? throw new ArgumentNullException(nameof(healthDataService));
            _privilegedCmdClient = privilegedCmdClient ?? throw new ArgumentNullException(nameof(privilegedCmdClient));
            _recoveryCmdClient = recoveryCmdClient ?? throw new ArgumentNullException(nameof(recoveryCmdClient));
        }

        /// <inheritdoc />
        public async Task<Message> Send(Message message, string transactionId)
        {
            // Opens a log transaction scope for the caller's transaction id. The scope is disposed
            // only after the awaited processing finishes, so every log line from the handler falls
            // inside it.
            using (_logContext.Transaction.Start(transactionId))
            {
                try
                {
                    // ProcessMessage runs with the default cancellation token and a null factory,
                    // so service lookups use a real ServiceControllerWrapperFactory.
                    return await ProcessMessage(message).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // An exception that escapes ProcessMessage, such as the
                    // NotImplementedException thrown for an unknown Type, is logged in full. The
                    // caller then gets the original message back with the exception text as its
                    // payload, instead of a fault.
                    _logContext.Log.Error(e.ToString());
                    message.Payload = e.Message;

                    return message;
                }
            }
        }

        /// <summary>
        /// Handle message operation
        /// </summary>
        /// <param name="message">message to be processed</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/> for the operation</param>
        /// <param name="serviceControllerWrapperFactory"> Wrapper factory for service controller operations</param>
        /// <returns>message processed</returns>
        /// <exception cref="NotImplementedException">If the message type is not known</exception>
        internal async Task<Message> ProcessMessage(Message message, CancellationToken cancellationToken = default, IServiceControllerWrapperFactory serviceControllerWrapperFactory = null)
        {
            // Type is matched exactly and case-sensitively. Each branch replaces message with the
            // handler's reply only when the handler returns; otherwise the incoming request is
            // returned.
            switch (message.Type)
            {
                case "Ping":
                    message = await Ping().ConfigureAwait(false);
                    break;

                case "GetService":
                    _logContext.Log.Information("Processing a get service operation.");

                    // Lookup by name is case-insensitive and yields null when no installed service
                    // has that name.
                    var serviceController = GetServiceController(message.Payload);

                    if (serviceController != null)
                    {
                        message = await GetService(serviceController).ConfigureAwait(false);
                    }
                    else
                    {
                        _logContext.Log.Error("The requested service is not installed");
                        // A missing service is answered with the request's own Type and an empty
                        // payload.
                        message.Payload = string.Empty;
                    }
                
                    _logContext.Log.Information("Processed a get service operation.");
                    break;

                case "UpdateService":
                    _logContext.Log.Information("Processing a update service operation.");

                    try
                    {
                        // The factory parameter is passed through so service status can be read
                        // from a substituted factory. Every other caller leaves it null.
                        message = UpdateService(message.Payload, serviceControllerWrapperFactory);
                        _logContext.Log.Information("Processed a update service operation.");
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"Update Service message failed with message : {e.Message}");
                        message.Payload = e.Message;
                    }

                    break;

                case "GetMsiProducts":
                    _logContext.Log.Information("Processing an msi get products operation.");

                    try
                    {
                        message = GetMsiProducts(message.Payload);
                        _logContext.Log.Information("Msi get products operation processed.");
                    }
                    catch (Exception e)
                    {
                        // On an exception the message variable is never replaced, so the reply is
                        // the unchanged request; the same holds for every branch below that only
                        // logs in its catch.
                        _logContext.Log.Error($"Msi get products operation message failed with message : {e.Message}");
                    }

                    break;

                case "DeleteMsiProduct":
                    _logContext.Log.Information("Processing a delete msi product operation.");

                    try
                    {
                        message = DeleteMsiProduct(message.Payload);
                        _logContext.Log.Information("Msi delete product operation processed.");
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"Msi delete product operation message failed with message : {e.Message}");
                    }

                    break;
                case "DeleteBundle":
                    _logContext.Log.Information("Processing a delete bundle operation.");

                    try
                    {
                        message = DeleteBundle(message.Payload);
                        _logContext.Log.Information("Bundle delete operation processed.");
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"Bundle delete product operation message failed with message : {e.Message}");
                    }

                    break;

                case "GetHealthData":
                    _logContext.Log.Information("Processing get health data operation.");

                    try
                    {
                        // When DisableHealthDataCollectionCheck is true, nothing is queued and the
                        // request comes back as received.
                        if (!_agentWatchDogSettings.RegistrySettings.DisableHealthDataCollectionCheck)
                        {
                            message = GetAsyncHealthData(message);
                            _logContext.Log.Information("Get health data processed.");
                        }
                        else
                        {
                            _logContext.Log.Information("Get health data collection is disabled.");
                        }
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"get health data failed with message : {e.Message}");
                    }

                    break;

                case "RegistryCommand":
                    _logContext.Log.Information("Processing a registry command operation.");

                    try
                    {
                        message = RegistryCommand(message.Payload);
                        _logContext.Log.Information("Registry command operation processed.");
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"Registry command operation message failed with message : {e.Message}");
                    }

                    break;
                case "FileSystemCommand":
                    _logContext.Log.Information("Processing a filesystem command operation.");

                    try
                    {
                        message = await FileSystemCommand(message.Payload).ConfigureAwait(false);
                        _logContext.Log.Information("Registry command operation processed.");
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"FileSystem command operation message failed with message : {e.Message}");
                    }

                    break;

                case "EventViewerCommand":
                    _logContext.Log.Information("Processing a Event Viewer command operation.");

                    try
                    {
                        message = EventViewerCommand(message.Payload);
                        _logContext.Log.Information("Event Viewer command operation processed.");
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"Event Viewer command operation message failed with message : {e.Message}");
                    }

                    break;

                case "RestorePackageBundle":
                    _logContext.Log.Information("Processing a restore package bundle operation.");

                    try
                    {
                        // The handler runs with CancellationToken.None, so the cancellationToken
                        // parameter of this method has no effect on the download.
                        message = await RestorePackageBundle(message.Payload, CancellationToken.None).ConfigureAwait(false);
                        _logContext.Log.Information("Restore package bundle operation processed.");
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"Restore package bundle operation message failed with message : {e.Message}");
                    }

                    break;
                case "ForceReboot":
                    _logContext.Log.Information("Processing a force reboot operation.");

                    try
                    {
                        message = ForceReboot();
                        _logContext.Log.Information("Processed a force reboot operation.");
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"Force reboot operation message failed with message : {e.Message}");
                    }

                    break;
                case "RetrieveProxy":
                    _logContext.Log.Information("Processing a retrieve proxy operation.");

                    try
                    {
                        message = await RetrieveProxy().ConfigureAwait(false);
                        _logContext.Log.Information("Processed a retrieve proxy operation.");
                    }
                    catch (Exception e)
                    {
                        _logContext.Log.Error($"Retrieve operation message failed with message : {e.Message}");
                    }

                    break;
                case "RecreateServiceHost":
                    _logContext.Log.Information("Processing a recreate service host operation.");
                    // No try block is needed here, because RecreateServiceHost catches its own
                    // exceptions and returns the error text as the payload.
                    message = await RecreateServiceHost(message.Payload).ConfigureAwait(false);
                    break;
                default:
                    // Send catches this exception and echoes the request with the exception
                    // message.
                    throw new NotImplementedException();
            }

            return message;
        }

        /// <summary>
        /// Liveness reply with payload "true"; it touches no dependency, so it succeeds even when
        /// the command clients are unreachable.
        /// </summary>
        private static Task<Message> Ping()
        {
            return Task.FromResult(
                new Message()
                {
                    Type = "Ping",
                    Payload = "true"
                });
        }

        /// <summary>
        /// The startup type is read from the registry by service name, and the status is a numeric
        /// cast of the controller's status. The two status enums must share the same values for the
        /// cast to give the right state.
        /// </summary>
        private static Task<Message> GetService(IServiceControllerWrapper serviceController)
        {
            var service = new Obrotro.CloudServices.AgentFoundation.Common.Models.ServiceModel
            {
                ServiceName = serviceController.ServiceName,
                Startuptype = GetServiceStartupType(serviceController.ServiceName),
                ServiceStatus = (ServiceStatusType)serviceController.Status
            };

            return Task.FromResult(
                new Message()
                {
                    Type = "GetService",
                    Payload = JsonConvert.SerializeObject(service)
                });
        }

        /// <summary>
        /// Reads the service's current status and startup type before calling the privileged
        /// client, so the client receives both the requested model and the current state. Any
        /// failure, including deserialization, results in a "Failure" payload.
        /// </summary>
        private Message UpdateService(string payload, IServiceControllerWrapperFactory serviceControllerWrapperFactory = null)
        {
            ServiceModel newService;
            ServiceStatusType serviceStatus;
            ServiceStartupType serviceStartupType;
            try
            {
                // A null payload throws, and an empty one yields a null model that fails on the
                // next line; both end in the catch.
                newService = JsonConvert.DeserializeObject<ServiceModel>(payload);
                // GetServiceStatus throws when no installed service matches the name, which also
                // produces "Failure".
                serviceStatus = GetServiceStatus(newService.ServiceName, serviceControllerWrapperFactory);
                serviceStartupType = GetServiceStartupType(newService.ServiceName);

                // Each attempt has a 30-second timeout, and attempts are repeated through WcfRetry
                // using the configured retry count and base delay.
                var result = WcfRetry.Do(
                     () => _privilegedCmdClient.UpdateServiceCommand(newService, serviceStatus, serviceStartupType, TimeSpan.FromSeconds(30)),
                     _configuration.WcfRetries,
                     _configuration.WcfBaseDelaysInSecs);

                // The boolean result becomes the literal "Succeeded" or "Failure".
                return new Message()
                {
                    Type = "UpdateService",
                    Payload = result ? "Succeeded" : "Failure"
                };
            }
            catch (Exception ex)
            {
                _logContext.Log.Error(string.Format("Exception thrown at UpdateServiceCommand RPC, details : {0}", ex.GetBaseException()));

                return new Message()
                {
                    Type = "UpdateService",
                    Payload = "Failure"
                };
            }
        }

        /// <summary>
        /// The result starts as success, with exit code 0 and "OK"; only the catch changes it.
        /// </summary>
        private Message GetMsiProducts(string payload = "")
        {
            var result = new MsiProductOperationResult()
            {
                Operation = MsiOperation.GetProducts,
                ExitCode = 0,
                Message = "OK"
            };

            try
            {
                // With an empty payload DeserializeObject returns null, so the installer filter
                // falls back to InstallerType.All; a null payload throws and is reported as an
                // error.
                var command = JsonConvert.DeserializeObject<GetMsiCommand>(payload);
                var msiProducts = WcfRetry.Do(
                    () => _privilegedCmdClient.GetMsiProducts(command?.Installer ?? InstallerType.All),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs);

                result.Products = msiProducts.ToList();
                return new Message()
                {
                    Type = "GetMsiProducts",
                    Payload = JsonConvert.SerializeObject(result)
                };
            }
            catch (Exception ex)
            {
                // The reply carries exit code -1 and the top-level exception message, while the
                // log records the base exception's message.
                result.Message = ex.Message;
                result.ExitCode = -1;
                _logContext.Log.Error("Exception thrown calling GetMsiProducts RPC, " + ex.GetBaseException().Message);
                return new Message()
                {
                    Type = "GetMsiProducts",
                    Payload = JsonConvert.SerializeObject(result)
                };
            }
        }

        /// <summary>
        /// The payload is the bare product code, not JSON.
        /// </summary>
        private Message DeleteMsiProduct(string productCode)
        {
            var result = new MsiProductOperationResult()
            {
                Operation = MsiOperation.UnInstall
            };

            try
            {
                // All leading and trailing braces are removed before the call, so "{1234}" is sent
                // as "1234".
                result.ExitCode = WcfRetry.Do(
                    () => _privilegedCmdClient.RunUninstallCommand(productCode.TrimStart('{').TrimEnd('}')),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs);

                // A non-zero exit code becomes its message text; for example, an exit code of 5
                // gives "Msi error code 5".
                result.Message = result.ExitCode != 0 ? $"Msi error code {result.ExitCode}" : "Operation succeed";

                return new Message()
                {
                    Type = "DeleteMsiProduct",
                    Payload = JsonConvert.SerializeObject(result)
                };
            }
            catch (Exception ex)
            {
                result.Message = ex.GetBaseException().Message;
                // The exit code is assigned only from the call's return value, so an exception
                // thrown by the call leaves it at 0 and the failure is reported as -1.
                result.ExitCode = result.ExitCode == 0 ? -1 : result.ExitCode;
                _logContext.Log.Error("Exception thrown calling DeleteMsiProduct RPC, " + ex.GetBaseException().Message);
                return new Message()
                {
                    Type = "DeleteMsiProduct",
                    Payload = JsonConvert.SerializeObject(result)
                };
            }
        }

        /// <summary>
        /// The local result is replaced wholesale by the client's result on success, so the reply's
        /// Operation and ExitCode then come from the client rather than from this initializer.
        /// </summary>
        private Message DeleteBundle(string payload)
        {
            var result = new BundleOperationResult()
            {
                Operation = BundleOperation.Uninstall
            };

            BundleOperationCommand command;
            try
            {
                command = JsonConvert.DeserializeObject<BundleOperationCommand>(payload);
                // The deserialized command is forwarded as is; its operation is not forced to
                // uninstall here.
                result = WcfRetry.Do<BundleOperationResult>(
                     () => _privilegedCmdClient.ExecuteBundleOperationCommand(command),
                     _configuration.WcfRetries,
                     _configuration.WcfBaseDelaysInSecs);

                // The client's message text is overwritten with a summary based only on the exit
                // code.
                result.Message = result.ExitCode != 0 ? $"Bundle error code {result.ExitCode}" : "Operation succeeded";
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Exception thrown calling DeleteBundle RPC, " + ex.GetBaseException().Message);
                result.Message = ex.GetBaseException().Message;
                // An exception before any exit code is set leaves ExitCode at 0, so the failure is
                // reported as -1.
                result.ExitCode = result.ExitCode == 0 ? -1 : result.ExitCode;
            }

            // Success and failure share this single reply, so the payload is always a serialized
            // BundleOperationResult when the catch completes.
            return new Message()
            {
                Type = "DeleteBundle",
                Payload = JsonConvert.SerializeObject(result)
            };

        }

        /// <summary>
        /// Turns an on-demand request into a queued HealthDataRequestJob and answers at once with
        /// whether it was triggered or rejected; the health data itself is not returned here.
        /// </summary>
        private Message GetAsyncHealthData(Message message)
        {
            int? inLastMinutes = null;
            Guid transactionId = Guid.Empty;
            Guid requestId = Guid.Empty;
            HealthDataTypeModel healthModel;
            try
            {
                var request = JsonConvert.DeserializeObject<Obrotro.CloudServices.AgentFoundation.Common.Models.HealthDataCommand>(message.Payload);

                // Missing or unparsable ids become Guid.Empty, which is replaced with a fresh GUID
                // further down.
                transactionId = Guid.TryParse(request?.TransactionId, out transactionId) ? transactionId : Guid.Empty;
                requestId = Guid.TryParse(request?.RequestId, out requestId) ? requestId : Guid.Empty;
                // A missing value stays null and becomes 60 minutes when the job is built.
                inLastMinutes = request?.InLastMinutes;

                // A missing Type is treated as All, which maps to MetricsAndConnectivity.
                healthModel = ToHealthDataTypeModel(request?.Type ?? HealthDataType.All);
            }
            catch (Exception ex)
            {
                // On a deserialization error, processing continues with default values: a fresh
                // request id, MetricsAndConnectivity, and the 60-minute window.
                requestId = Guid.Empty;
                healthModel = HealthDataTypeModel.MetricsAndConnectivity;
                _logContext.Log.Error("Error encountered while queueing, will continue with defaults. Error: " + ex.Message + ".");
            }

            // Because an empty id is replaced with a new GUID, a request without a RequestId
            // always gets a unique id and always passes the last-request comparison below.
            string transId = transactionId != Guid.Empty ? transactionId.ToString() : Guid.NewGuid().ToString();
            string reqId = requestId != Guid.Empty ? requestId.ToString() : Guid.NewGuid().ToString();
            HealthDataRequestJob job = new HealthDataRequestJob()
            {
                RequestId = reqId,
                TransactionId = transId,
                InLastMinutes = inLastMinutes ?? 60,
                HealthModel = healthModel,
                JobType = HealthDataJobType.OnDemand
            };

            // The service decides whether this job may be queued; a false answer is logged as
            // AlreadyOnQueue.
            bool canEnqueue = _healthDataService.CanEnqueue(job);
            bool queued = false;
            // True when this id differs from the last enqueued one. Sending id A twice in a row
            // enqueues the first request and stores A; the second finds _lastRequestId equal to A
            // and is rejected.
            bool repeatedRequest = _lastRequestId != reqId;

            // Both conditions are required; a request with a new id is still rejected while the
            // service refuses it.
            if (canEnqueue && repeatedRequest)
            {
                _healthDataService.Enqueue(job);
                queued = true;
                // Remembered only after Enqueue returns, so a failed Enqueue leaves the previous
                // id in place.
                _lastRequestId = reqId;
            }

            // The only outcome reported to the caller; the rejection reason is written only to the
            // log.
            HealthDataAction action = queued ? HealthDataAction.Triggered : HealthDataAction.Rejected;

            // The reply always reports exit code 0, "OK" and IsConnected true, whatever the queue
            // outcome. ConnectorInstalledDirectory is the root of the current directory with its
            // trailing backslash removed, so "C:\" becomes "C:".
            EdgeServerHealthDataModelInternal result = new EdgeServerHealthDataModelInternal
                                                           {
                                                               ExitCode = 0,
                                                               Message = "OK",
                                                               HealthData = new ConnectorHealthDataModel
                                                                                {
                                                                                 IsConnected = true,
                                                                                 ConnectorMachineTime = DateTime.UtcNow,
                                                                                 ConnectorMachineUTCTimeDiff = 0,
                                                                                 ConnectorInstalledDirectory = Path.GetPathRoot(Environment.CurrentDirectory).TrimEnd('\\'), // Get drive letter of the system
                                                                                 RequestDetail = string.IsNullOrEmpty(reqId) ?
                                                                                                     null :
                                                                                                     new RequestDetail
                                                                                    {
                                                                                        RequestId = reqId,
                                                                                        Action = action
                                                                                    },
                                                                            }
                                                           };

            _logContext.Log.Information($"On demand HealthData request job of type {job.HealthModel} received. "
                + $"Request Id: {reqId}, Enqueued: {queued}, "
                + $"AlreadyOnQueue: {!canEnqueue}, RepeatedRequest : {!repeatedRequest}");

            // The incoming message object is not modified; the parameter variable is simply
            // pointed at a new reply.
            message = new Message()
            {
                Type = "GetHealthData",
                Payload = Newtonsoft.Json.JsonConvert.SerializeObject(result)
            };

            return message;
        }

        /// <summary>
        /// Map the Health data type
        /// </summary>
        /// <param name="type">Health Data type</param>
        /// <returns></returns>
        private HealthDataTypeModel ToHealthDataTypeModel(HealthDataType type)
        {
            // All and any value not listed below both map to MetricsAndConnectivity.
            switch (type)
            {
                case HealthDataType.All:
                    return HealthDataTypeModel.MetricsAndConnectivity;
                case HealthDataType.Connectivity:
                    return HealthDataTypeModel.Connectivity;
                case HealthDataType.Metrics:
                    return HealthDataTypeModel.Metrics;
                default:
                    return HealthDataTypeModel.MetricsAndConnectivity;
            }
        }

        /// <summary>
        /// Do RegistryCommand
        /// </summary>
        /// <param name="payload">System operation payload</param>
        /// <returns>System operation result</returns>
        private Message RegistryCommand(string payload)
        {
            // Remains empty when the payload cannot be deserialized into a command, because the
            // catch below only builds an error result when command is set.
            string jsonResult = string.Empty;
            RegistryCommand command = null;

            try
            {
                // An empty payload yields a null command, which fails on the Operation check and
                // produces an empty payload reply.
                command = JsonConvert.DeserializeObject<RegistryCommand>(payload);
                // GetSubKeys uses a separate client call and result type; every other operation
                // goes through ExecuteRegistryCommand.
                if (command.Operation == RegistryOperation.GetSubKeys)
                {
                    var result = WcfRetry.Do<RegistrySubKeyResult>(
                     () => _privilegedCmdClient.ExecuteRegistrySubKeyCommand(command),
                     _configuration.WcfRetries,
                     _configuration.WcfBaseDelaysInSecs);
                    jsonResult = JsonConvert.SerializeObject(result);
                }
                else
                {
                    var result = WcfRetry.Do<RegistryResult>(
                     () => _privilegedCmdClient.ExecuteRegistryCommand(command),
                        _configuration.WcfRetries,
                        _configuration.WcfBaseDelaysInSecs);
                    jsonResult = JsonConvert.SerializeObject(result);
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Exception thrown calling RegistryCommand RPC, " + ex.GetBaseException().Message);
                // The error payload uses the same result type as that operation's success reply,
                // so the caller can parse both the same way.
                if (command != null)
                {
                    if (command.Operation == RegistryOperation.GetSubKeys)
                    {
                        jsonResult = JsonConvert.SerializeObject(
                            new RegistrySubKeyResult
                                {
                                    OperationMessage = ex.Message,
                                    OperationResult = RegistryOperationResult.Error,
                                    Value = null
                                });
                    }
                    else
                    {
                        // For operations other than GetSubKeys, the error text goes into the Value
                        // field, since RegistryResult has no message field here.
                        jsonResult = JsonConvert.SerializeObject(
                            new RegistryResult
                                {
                                    Value = ex.Message,
                                    OperationResult = RegistryOperationResult.Error
                                });
                    }
                }
            }

            return new Message()
                       {
                           Type = "RegistryCommand",
                           Payload = jsonResult
                       };
        }

        /// <summary>
        /// Do FilesystemComand
        /// </summary>
        /// <param name="payload">System operation payload</param>
        /// <returns>System operation result</returns>
        private async Task<Message> FileSystemCommand(string payload)
        {
            // Remains empty when the payload cannot be deserialized, because the catch only fills
            // it once a command exists.
            string jsonResult = string.Empty;
            FileSystemCommand command = null;
            try
            {
                command = JsonConvert.DeserializeObject<FileSystemCommand>(payload);
                // Delete and FileCopy use the synchronous ExecuteFileSystemCommand; every other
                // operation uses the awaited ExecuteFileSystemApiCommand and returns a
                // FileSystemApiResult.
                switch (command.Operation)
                {
                    case FileSystemOperation.Delete:
                    case FileSystemOperation.FileCopy:
                        var result = WcfRetry.Do<FileSystemResult>(() => _privilegedCmdClient.ExecuteFileSystemCommand(command), _configuration.WcfRetries, _configuration.WcfBaseDelaysInSecs);
                        jsonResult = JsonConvert.SerializeObject(result);
                        break;
                    default:
                        // Only relative source paths are forwarded on this route: "logs\a.txt" is
                        // sent to the client, while "C:\logs\a.txt" is rejected without any call.
                        if (!Path.IsPathRooted(command.SourceFileName))
                        {
                            // Here WcfRetry wraps a task-returning call, so the retried operation
                            // is awaited.
                            var apiResult = await WcfRetry.Do(() => _privilegedCmdClient.ExecuteFileSystemApiCommand(command), _configuration.WcfRetries, _configuration.WcfBaseDelaysInSecs).ConfigureAwait(false);
                            jsonResult = JsonConvert.SerializeObject(apiResult);
                        }
                        else
                        {
                            // The API result's Message is a list of objects, so the single error
                            // string is wrapped in a list.
                            var apiResult = new FileSystemApiResult
                            {
                                OperationResult = FileSystemOperationResult.Error,
                                Message = new List<object>(
                                    new List<string>()
                            {
                            "The path has to be relative path."
                            })
                            };
                            jsonResult = JsonConvert.SerializeObject(apiResult);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Exception thrown calling FileSystemCommand RPC, " + ex.GetBaseException().Message);
                // The error shape mirrors the success shape for the operation. The payload gets
                // the base exception's ToString text, which includes the exception type and stack
                // trace.
                if (command != null)
                {
                    switch (command.Operation)
                    {
                        case FileSystemOperation.Delete:
                        case FileSystemOperation.FileCopy:
                            jsonResult = JsonConvert.SerializeObject(
                                new FileSystemResult
                                {
                                    OperationResult = FileSystemOperationResult.Error,
                                    Message = ex.GetBaseException().ToString()
                                });
                            break;
                        default:
                            var apiResult = new FileSystemApiResult
                                                {
                                                    OperationResult = FileSystemOperationResult.Error,
                                                    Message = new List<object>(
                                                        new List<string>()
                                                            {
                                                                ex.GetBaseException().ToString()
                                                            })
                                                };
                            jsonResult = JsonConvert.SerializeObject(apiResult);
                            break;
                    }
                }
            }

            return new Message()
            {
                Type = "FileSystemCommand",
                Payload = jsonResult
            };
        }

        /// <summary>
        /// Do EventViewerCommand
        /// </summary>
        /// <param name="payload">System operation payload</param>
        /// <returns>System operation result</returns>
        private Message EventViewerCommand(string payload)
        {
            // A null or invalid payload fails inside the try and is answered with an
            // EventViewerResult marked Error.
            try
            {
                var command = JsonConvert.DeserializeObject<EventViewerCommand>(payload);
                var result = WcfRetry.Do<EventViewerResult>(
                     () => _privilegedCmdClient.ExecuteEventViewerCommand(command),
                     _configuration.WcfRetries,
                     _configuration.WcfBaseDelaysInSecs);

                return new Message()
                {
                    Type = "EventViewerCommand",
                    Payload = JsonConvert.SerializeObject(result)
                };
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Exception thrown calling EventViewerCommand RPC, " + ex.GetBaseException().Message);
                // The reply carries the top-level exception message; the log carries the base
                // exception's message.
                return new Message()
                {
                    Type = "EventViewerCommand",
                    Payload = JsonConvert.SerializeObject(
                        new EventViewerResult()
                            {
                                OperationMessage = ex.Message,
                                OperationResult = EventViewerOperationResult.Error,
                                Value = null
                            })
                };
            }
        }

        /// <summary>
        /// Download a package bundle and copy it back to its bundle location
        /// </summary>
        /// <param name="payload">Serialized model of the connector package to restore</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>File system operation result</returns>
        private async Task<Message> RestorePackageBundle(string payload, CancellationToken cancellationToken)
        {
            // Steps run in order, and a failure in any step ends in the single catch below: the
            // download, the registry lookup of the uninstall string, the path extraction, and the
            // privileged copy.
            FileSystemResult result;
            try
            {
                var model = JsonConvert.DeserializeObject<ConnectorPackageModel>(payload);
                // The download happens before the registry lookup, so a bundle that is not
                // registered is only found out after the file has been fetched.
                string downloadLocation = await DownloadPackage(model, _logContext, cancellationToken).ConfigureAwait(false);
                // Selects the installed bundle entry matching the model's name and exact version.
                string uninstallString = GetUninstallString(model);
                string destFilePath = ExtractDestinationFilePath(uninstallString);
                // Copies the downloaded file to the path taken from the uninstall string, using a
                // privileged FileCopy command.
                result = WcfRetry.Do<FileSystemResult>(
                     () => _privilegedCmdClient.ExecuteFileSystemCommand(
                         new FileSystemCommand
                             {
                                 Operation = FileSystemOperation.FileCopy,
                                 SourceFileName = downloadLocation,
                                 DestFileName = destFilePath
                             }),
                     _configuration.WcfRetries,
                     _configuration.WcfBaseDelaysInSecs);
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Exception thrown calling RestorePackageBundle RPC, " + ex.GetBaseException().Message);
                // The error result uses the top-level exception message, for example the
                // InvalidOperationException text from a failed download.
                result = new FileSystemResult
                             {
                                 Message = ex.Message,
                                 OperationResult = FileSystemOperationResult.Error
                             };
            }

            return new Message()
            {
                Type = "RestorePackageBundle",
                Payload = JsonConvert.SerializeObject(result)
            };
        }

        /// <summary>
        /// Retrieve the package from the location specified in the model appending the version to it
        /// </summary>
        /// <param name="model">Model for connector package to restore</param>
        /// <param name="logContext">Log context</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>A task indicating the downloaded file through its result</returns>
        private async Task<string> DownloadPackage(ConnectorPackageModel model, ILogContext logContext, CancellationToken cancellationToken)
        {
            // A new DownloadManager is built for each restore, wired with its own
            // AuthenticationManager over the registry settings and the shared BITS factory.
            IDownloadManager downloadManager = new DownloadManager(logContext, new AuthenticationManager(logContext, _agentWatchDogSettings.RegistrySettings), _configuration, null, _bitsFactory);
            List<FileDownloadEntity> entities = new List<FileDownloadEntity>();
            // The location, expected version and signature from the model describe the single
            // package to download.
            PackageInformation package = new PackageInformation
                                             {
                                                 Location = model.Location,
                                                 ExpectedVersion = model.Version,
                                                 Signature = model.Signature
                                             };
            // Exactly one entity is built, so the job's first entity is the downloaded package.
            entities.Add(downloadManager.BuildDownloadEntity(new PackageDescriptor(package), null));
            FileDownloadJob job = await downloadManager.DownloadEntitiesAsync(entities, cancellationToken).ConfigureAwait(false);
            // A failed job throws, and RestorePackageBundle turns that into an Error
            // FileSystemResult.
            if (!job.Succeeded)
            {
                throw new InvalidOperationException("Unable to download " + model.Name + " package from location " + model.Location);
            }

            logContext.Log.Information("Package bundle " + model.Name + " " + model.Version + " has been downloaded successfully");
            // The local path of the first entity; null if the job has no entities.
            return job.Entities.FirstOrDefault()?.LocalPath;
        }

        /// <summary>
        /// Asks the recovery client to restart the machine, using a resource text as the reason and
        /// the interval from RegistryHelper.
        /// </summary>
        private Message ForceReboot()
        {
            try
            {
                var result = WcfRetry.Do(
                     () => _recoveryCmdClient.RestartCommand(
                         Resources.RestartForceForRecoveryPurposes,
                         RegistryHelper.MachineRestartInterval),
                     _configuration.WcfRetries,
                     _configuration.WcfBaseDelaysInSecs);
                // The payload is the client's result converted with ToString.
                return new Message()
                {
                    Type = "ForceReboot",
                    Payload = result.ToString()
                };
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Exception thrown calling ForceReboot RPC, " + ex.GetBaseException().Message);
                // On failure the payload is the literal "3" rather than an exception message.
                return new Message()
                {
                    Type = "ForceReboot",
                    Payload = 3.ToString()
                };
            }
        }

        /// <summary>
        /// A successful reply is serialized JSON, but a failed one carries the raw exception
        /// message, so the caller has to tell the two apart by content.
        /// </summary>
        private static Task<Message> RetrieveProxy()
        {
            ProxyModel result;

            try
            {
                result = ProxyHelper.Retrieve();
            }
            catch (Exception ex)
            {
                return Task.FromResult(
                    new Message()
                    {
                        Type = "RetrieveProxy",
                        Payload = ex.Message
                    });
            }

            return Task.FromResult(
                new Message()
                {
                    Type = "RetrieveProxy",
                    Payload = JsonConvert.SerializeObject(result)
                });
        }

        private static string GetUninstallString(ConnectorPackageModel model, IRegistry registry = null)
        {
            const string CloudConnectorUpgradeCode = "{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}";
            const string EdgeServerUpgradeCode = "{79591604-E9FB-4B5C-AE64-30C41AEB8AFD}";
            // The name "ConnectorComponents", matched case-insensitively, selects the
            // EdgeServerUpgradeCode constant; every other name selects CloudConnectorUpgradeCode.
            string uninstallString = GetBundleProperty(
                model.Name.Equals("ConnectorComponents", StringComparison.OrdinalIgnoreCase) ? EdgeServerUpgradeCode : CloudConnectorUpgradeCode,
                "QuietUninstallString",
                model.Version,
                registry);
            // Both a missing entry and a missing or empty QuietUninstallString value end here.
            if (string.IsNullOrEmpty(uninstallString))
            {
                throw new InvalidOperationException("Unable to retrieve the uninstall location for " + model.Name + " package version " + model.Version);
            }

            return uninstallString;
        }

        /// <summary>
        /// The regex is greedy, so it spans from the first quote to the last quote. For
        /// "\"C:\p\setup.exe\" /uninstall /quiet", the match is "\"C:\p\setup.exe\"" and trimming
        /// the quotes gives C:\p\setup.exe.
        /// </summary>
        private static string ExtractDestinationFilePath(string uninstallString)
        {
            // The two-second timeout makes a slow match throw RegexMatchTimeoutException instead
            // of running on.
            Regex regex = new Regex("\"(.+)\"", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(2000.0d));
            var matches = regex.Matches(uninstallString);
            if (matches.Count >= 1)
            {
                // Group 0 is the whole match including its quotes, which is why the quotes are
                // trimmed afterwards.
                return matches[0].Groups[0].Value.Trim('"');
            }

            // An uninstall string with no quoted part cannot give a path and is rejected.
            throw new InvalidOperationException("Unable to retrieve destination folder from uninstall string " + uninstallString);
        }

        /// <summary>
        /// Scans the uninstall entries under the Wow6432Node key of HKLM for a bundle whose first
        /// BundleUpgradeCode matches, optionally at an exact DisplayVersion, and returns the named
        /// property. The result is an empty string when no entry is found.
        /// </summary>
        private static string GetBundleProperty(string upgradeCode, string propertyName, string targetVersion, IRegistry registry)
        {
            const string subKey = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            string value = string.Empty;
            // Without an injected registry the real one is used, through RegistryWrap.
            if (registry == null)
            {
                registry = new RegistryWrap();
            }

            try
            {
                using (var rootKey = registry.LocalMachine.OpenSubKey(subKey))
                {
                    if (rootKey == null)
                    {
                        // A missing uninstall key yields an empty string.
                        return value;
                    }

                    foreach (string subKeyName in rootKey.GetSubKeyNames())
                    {
                        using (var masterKey = rootKey.OpenSubKey(subKeyName))
                        {
                            if (masterKey == null)
                            {
                                continue;
                            }

                            try
                            {
                                // The value is read as a multi-string and only its first element
                                // is compared. A value of another type fails the cast, is traced
                                // by the inner catch, and the scan moves on.
                                string[] responseObject = ((string[])(masterKey.GetValue("BundleUpgradeCode", null)));
                                string bundleUpgradeCode = responseObject == null ? null : responseObject.Length == 0 ? null : responseObject[0];
                                if (bundleUpgradeCode == null || !upgradeCode.Equals(bundleUpgradeCode, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                // A null target version accepts any DisplayVersion.
                                if (targetVersion != null)
                                {
                                    string version = (string)masterKey.GetValue("DisplayVersion");
                                    if (!targetVersion.Equals(version, StringComparison.OrdinalIgnoreCase))
                                    {
                                        continue;
                                    }
                                }

                                // The first matching entry wins; the property is null if that
                                // entry lacks it.
                                value = (string)masterKey.GetValue(propertyName);                                
                                break;
                            }
                            catch (Exception e)
                            {
                                // A failure on one entry is only traced, and the loop continues
                                // with the next sub-key.
                                Trace.TraceError("Edge Service Registry Get Value failed: " + e.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // A failure opening or listing the keys is traced, and whatever value was found so
                // far is returned.
                Trace.TraceError("Edge Service Registry Get failed: " + exp.Message);
            }

            return value;
        }

        /// <summary>
        /// Forwards the service path to the recovery client and returns its serialized result. On
        /// failure it returns the raw exception message, not JSON.
        /// </summary>
        private async Task<Message> RecreateServiceHost(string servicePath)
        {
            try
            {
                var result = await WcfRetry.Do(
                    () => _recoveryCmdClient.RecreateServiceHost(servicePath),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs).ConfigureAwait(false);
                return new Message() { Type = "RecreateServiceHost", Payload = JsonConvert.SerializeObject(result) };
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Exception thrown calling RecreateServiceHost RPC, " + ex.GetBaseException().Message);
                return new Message() { Type = "RecreateServiceHost", Payload = ex.Message };
            }
        }

        internal static ServiceStartupType GetServiceStartupType(string serviceName)
        {
            // Opens the service's key under SYSTEM\CurrentControlSet\services using the lowercased
            // name.
            var startKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\" + serviceName.ToLowerInvariant());
            if (startKey == null)
            {
                // A service with no registry key is reported as Disabled rather than as an error.
                return ServiceStartupType.Disabled;
            }

            // The numeric Start value is cast directly to ServiceStartupType.
            return (ServiceStartupType)startKey.GetValue("Start");
        }

        internal static ServiceStatusType GetServiceStatus(string serviceName, IServiceControllerWrapperFactory serviceControllerWrapperFactory = null)
        {
            // Falls back to the real service controller factory when none is injected.
            serviceControllerWrapperFactory = serviceControllerWrapperFactory ?? new ServiceControllerWrapperFactory();

            // Names are compared after lowercasing both sides, and the first match is used.
            var scService = serviceControllerWrapperFactory.GetServices().FirstOrDefault(x => x.ServiceName.ToLowerInvariant().Equals(serviceName.ToLowerInvariant()));
            if (scService != null)
            {
                return (ServiceStatusType)scService.Status;
            }

            // UpdateService catches this exception and replies "Failure".
            throw new Exception("Requested Service is not installed");
        }

        /// <summary>
        /// Get service controller for service by name
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <param name="serviceControllerWrapperFactory">Service controller factory</param>
        /// <returns><see cref="IServiceControllerWrapper"/> </returns>
        internal static IServiceControllerWrapper GetServiceController(string serviceName, IServiceControllerWrapperFactory serviceControllerWrapperFactory = null)
        {
            // Falls back to the real service controller factory when none is injected.
            serviceControllerWrapperFactory = serviceControllerWrapperFactory ?? new ServiceControllerWrapperFactory();

            // Matches names by comparing their lowercased forms and returns null when no service
            // matches; ProcessMessage checks for that null.
            return serviceControllerWrapperFactory.GetServices().FirstOrDefault(x => x.ServiceName.ToLowerInvariant().Equals(serviceName.ToLowerInvariant()));
        }
    }
}
