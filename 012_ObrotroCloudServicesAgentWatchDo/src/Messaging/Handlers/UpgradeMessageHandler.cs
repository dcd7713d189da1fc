/*
 * Processes an upgrade-type message by reading its typed upgrade information, building a list of
 * package descriptors and a context that holds the message's retry information, and handing both
 * to the upgrade manager. The manager's status decides the result. Success and AlreadyPresent give
 * Succeeded, and every other status gives Failed. A missing information model is rejected before
 * anything is built. Cancellation escapes to the caller. Other exceptions become a Failed result
 * with reason Unknown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate;
using Obrotro.CloudServices.AgentWatchDog.Core;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
using Newtonsoft.Json;


namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Handlers
{
    /// <summary>
    /// Handles both Upgrade and Outdated messages. Returns a status and, on failure,
    /// writes the failed reason and error text back into the original message's Information.
    /// </summary>
    internal class UpgradeMessageHandler : IMessageHandler
    {
        private readonly ILogContext _logContext;
        private readonly IUpgradeManager _upgradeManager;

        public UpgradeMessageHandler(ILogContext logContext, IUpgradeManager upgradeManager)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _upgradeManager = upgradeManager ?? throw new ArgumentNullException(nameof(upgradeManager));
        }

        public async Task<EdgeServerMessageStatus> ProcessMessage(EdgeServerMessage edgeServerMessage, CancellationToken cancellationToken)
        {
            edgeServerMessage = edgeServerMessage ?? throw new ArgumentNullException(nameof(edgeServerMessage));
            // Both checks run before anything is logged or built, so a null message or an already
            // cancelled token throws without any work being done.
            cancellationToken.ThrowIfCancellationRequested();

            _logContext.Log.Information("Processing Upgrade message {0}.", edgeServerMessage.Id);

            // Wraps the raw message to get InformationModel, the typed upgrade information that
            // every later step reads.
            var upgradeMessage = new EdgeServerMessage<UpgradeInformation>(edgeServerMessage);

            // When no model is available the message is logged as JSON and Failed is returned
            // without writing any failure reason back.
            if (upgradeMessage.InformationModel == null)
            {
                // GetJsonString does not throw, so logging the malformed message cannot turn this
                // early return into an exception.
                _logContext.Log.Error("Encountered a malformed upgrading message. : {0}", GetJsonString(upgradeMessage));
                return EdgeServerMessageStatus.Failed;
            }

            try
            {
                var packages = BuildPackages(upgradeMessage);

                var context = BuildContext(upgradeMessage);

                // Nothing after the await depends on the calling context, so ConfigureAwait(false)
                // lets the rest run on any thread.
                var upgradeResponse = await _upgradeManager.UpgradeAsync(context, packages, cancellationToken).ConfigureAwait(false);

                // Only Success and AlreadyPresent count as success. Every other status,
                // including any added later, falls into the failed branch.
                switch (upgradeResponse.Status)
                {
                    //Successful Branches
                    case UpgradeStatus.Success:
                        return EdgeServerMessageStatus.Succeeded;
                    case UpgradeStatus.AlreadyPresent:
                        return EdgeServerMessageStatus.Succeeded;
                    default:
                        //Failed branches
                        upgradeMessage.InformationModel.FailedReason = ToFailedUpgradeReason(upgradeResponse.Status);
                        // The status is turned into a reason by ToFailedUpgradeReason, so
                        // DownloadFailed, for example, is reported as DownloadsFailed, and the
                        // manager's own message becomes the error text.
                        upgradeMessage.InformationModel.ErrorMessage = upgradeResponse.Message;
                        // Copies the wrapper's Information onto the caller's message object so the
                        // failure details travel with the message that was passed in.
                        edgeServerMessage.Information = upgradeMessage.Information;

                        return EdgeServerMessageStatus.Failed;
                }
            }
            catch (OperationCanceledException)
            {
                //We want this exception to flow through to the higher layers to be appropriately handled.
                throw;
            }
            catch (Exception exception)
            {
                // This handler also catches failures from BuildPackages and BuildContext, and
                // reports them as Unknown carrying the exception's message.
                _logContext.Log.Critical("Encountered an unexpected exception while upgrading. : {0}", exception);
                // InformationModel cannot be null here, because the null case returned before the
                // try block.
                upgradeMessage.InformationModel.FailedReason = FailedUpgradeReason.Unknown;
                upgradeMessage.InformationModel.ErrorMessage = exception.Message;
                edgeServerMessage.Information = upgradeMessage.Information;
                return EdgeServerMessageStatus.Failed;
            }
        }

        /// <summary>
        /// Builds descriptors in a fixed order: prerequisites, bootstrapper, components, then any
        /// extra packages in their listed order. Each of the three named parts is skipped when
        /// null. When present, its Kind and Type are set on the model object itself before
        /// wrapping, which overwrites whatever the message carried. Extra packages keep their own
        /// Kind and Type. If nothing is set, the list is empty and is still passed to the upgrade
        /// manager.
        /// </summary>
        private IEnumerable<PackageDescriptor> BuildPackages(EdgeServerMessage<UpgradeInformation> upgradeMessage)
        {
            var packages = new List<PackageDescriptor>();

            if (upgradeMessage.InformationModel.PrerequisitesInformation != null)
            {
                var prerequisitePackage = upgradeMessage.InformationModel.PrerequisitesInformation;
                prerequisitePackage.Kind = PackageKind.Prerequisites;
                prerequisitePackage.Type = PackageType.Msi;
                packages.Add(new PackageDescriptor(prerequisitePackage));
            }

            if (upgradeMessage.InformationModel.BootstrapperInformation != null)
            {
                var bootstrapperPackage = upgradeMessage.InformationModel.BootstrapperInformation;
                bootstrapperPackage.Kind = PackageKind.Bootstrapper;
                bootstrapperPackage.Type = PackageType.Msi;
                packages.Add(new PackageDescriptor(bootstrapperPackage));
            }

            if (upgradeMessage.InformationModel.ComponentsInformation != null)
            {
                var componentPackage = upgradeMessage.InformationModel.ComponentsInformation;
                componentPackage.Kind = PackageKind.Components;
                componentPackage.Type = PackageType.Msi;
                packages.Add(new PackageDescriptor(componentPackage));
            }

            //If we have additional packages we add them to the list to be downloaded.
            if (upgradeMessage.InformationModel.Packages != null)
            {
                foreach (var package in upgradeMessage.InformationModel.Packages)
                {
                    packages.Add(new PackageDescriptor(package));
                }
            }

            return packages;
        }

        /// <summary>
        /// Copies only the retry information into the context, so the upgrade manager sees no other
        /// part of the message through it.
        /// </summary>
        private static IContext BuildContext(EdgeServerMessage message)
        {
            return new Context
            {
                RetryInformation = message.RetryInformation
            };
        }

        /// <summary>
        /// Returns an empty string for null input or when serialization throws, so the log call
        /// always receives a string.
        /// </summary>
        private static string GetJsonString(object objectToSerialize)
        {
            if (objectToSerialize == null)
            {
                return string.Empty;
            }

            try
            {
                return JsonConvert.SerializeObject(objectToSerialize);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This maps an upgrade status to the reason reported back to the sender.
        /// AppLockerFeatureNotAvailable, and any status not listed here, are reported as
        /// Unknown.
        /// </summary>
        public static FailedUpgradeReason ToFailedUpgradeReason(UpgradeStatus status)
        {
            // Most statuses map to the reason of the same name, except that DownloadFailed becomes
            // the plural DownloadsFailed. Success and AlreadyPresent are not listed, so they would
            // map to Unknown, but ProcessMessage returns before calling this for either of them.
            switch (status)
            {
                case UpgradeStatus.InProgress:
                    return FailedUpgradeReason.InProgress;

                case UpgradeStatus.CannotFindInstaller:
                    return FailedUpgradeReason.CannotFindInstaller;

                case UpgradeStatus.DownloadFailed:
                    return FailedUpgradeReason.DownloadsFailed;

                case UpgradeStatus.InstallFailed:
                    return FailedUpgradeReason.InstallFailed;

                case UpgradeStatus.InvalidPackage:
                    return FailedUpgradeReason.InvalidPackage;

                case UpgradeStatus.InvalidSignature:
                    return FailedUpgradeReason.InvalidSignature;

                case UpgradeStatus.NotEnoughDiskSpace:
                    return FailedUpgradeReason.NotEnoughDiskSpace;

                case UpgradeStatus.NoPrerequisites:
                    return FailedUpgradeReason.NoPrerequisites;

                case UpgradeStatus.Timeout:
                    return FailedUpgradeReason.Timeout;

                case UpgradeStatus.BlockedForPolicyReasons:
                    return FailedUpgradeReason.BlockedForPolicyReasons;

                case UpgradeStatus.AppLockerFeatureNotAvailable:
                    return FailedUpgradeReason.Unknown;

                default:
                    return FailedUpgradeReason.Unknown;
            }
        }
    }
}
