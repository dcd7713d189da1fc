/*
 * Applies Windows registry changes sent in a configuration message and reduces them to one
 * Succeeded or Failed status. Configure sorts the items by UpdatedDateTime and passes them to
 * ConfigureSettings, which runs each "winregistry" item through one RegistryClient and collects a
 * RegistryProviderResponse per applied action. Configure then reports Failed if that pass threw or
 * if any response carries RegistryStatus.Error, logging each error. Changes made before a failure
 * are not undone.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.LocalConfiguration
{
    internal sealed class RegistryConfiguration : IRegistryConfiguration
    {
        private readonly ILogContext _logContext;

        public RegistryConfiguration(ILogContext logContext)
        {
            _logContext = logContext;
        }

        public Task<EdgeServerMessageStatus> Configure(ConfigurationInformation configurationInformation, CancellationToken cancellationToken)
        {
            // A missing message or item list counts as nothing to do and reports Succeeded, not
            // Failed.
            if (configurationInformation?.Items == null)
                return Task.FromResult(EdgeServerMessageStatus.Succeeded);
            List<RegistryProviderResponse> configureSettingsResult;
            try
            {
                // Oldest update first, so an item that creates a key is applied before a later
                // item that sets a value under it; OrderBy is stable, so equal times keep message
                // order. ConfigureSettings builds its list eagerly, so its errors surface here
                // inside the try.
                configureSettingsResult = ConfigureSettings(configurationInformation.Items.OrderBy(i => i.UpdatedDateTime))
                    .ToList();
            }
            catch (Exception ex)
            {
                // Any thrown error ends here, including a bad value type or a null Type or
                // ActionType; the responses already collected are discarded, though the registry
                // changes they made remain.
                _logContext.Log.Error($"Encountered an unexpected exception : {ex.Message}");
                return Task.FromResult(EdgeServerMessageStatus.Failed);
            }
            // Each failed item is logged on its own, and a single error is enough to report
            // Failed.
            if (configureSettingsResult.Any(s => s.Status == RegistryStatus.Error))
            {
                foreach (var failure in configureSettingsResult.Where(s => s.Status == RegistryStatus.Error))
                    _logContext.Log.Error($"Encountered an unexpected exception : {failure.ErrorDetail}");
                return Task.FromResult(EdgeServerMessageStatus.Failed);
            }
            // Also reached when no item is of the "winregistry" type.
            return Task.FromResult(EdgeServerMessageStatus.Succeeded);
        }

        private IEnumerable<RegistryProviderResponse> ConfigureSettings(IEnumerable<ConfigurationInformationItem> items)
        {
            using (var registryClient = new RegistryClient(_logContext))
            {
                var response = new List<RegistryProviderResponse>();
                Exception valueTypeException = null;
                // Type and ActionType are compared lower-cased, so "WinRegistry" and "SetValue"
                // match; items of other types are skipped with no response.
                foreach (var item in items.Where(i => i.Type.ToLower() == "winregistry"))
                {
                    // An unknown action type matches no case and adds no response, so it cannot
                    // cause Failed.
                    switch (item.ActionType.ToLower())
                    {
                        case "createpath":
                            response.Add(registryClient.CreateRegistryKey(item.Path));
                            break;
                        case "deletepath":
                            response.Add(registryClient.DeleteRegistryKey(item.Path));
                            break;
                        case "setvalue":
                            // A bad value type skips this item; later items are still applied and
                            // the error is thrown once the loop ends, so Configure reports Failed.
                            RegistryValueType valueType;
                            try
                            {
                                valueType = GetRegistryValue(item.ValueType);
                            }
                            catch (Exception ex)
                            {
                                // Only the first bad value type is kept and rethrown; later ones
                                // are dropped.
                                valueTypeException = valueTypeException ?? ex;
                                break;
                            }
                            response.Add(registryClient.SetRegistryKeyValue(item.Path, item.Name, valueType, item.Value));
                            break;
                        case "deletevalue":
                            response.Add(registryClient.DeleteRegistryValue(item.Path, item.Name));
                            break;
                    }
                }
                // Thrown inside the using block, so the registry client is still disposed.
                if (valueTypeException != null)
                    throw valueTypeException;
                return response;
            }
        }

        private RegistryValueType GetRegistryValue(string valueType)
        {
            try
            {
                // Case is ignored, and as with any Enum.TryParse a numeric string also parses,
                // even to a number with no named member. A null or unmatched value returns false.
                if (!Enum.TryParse(valueType, true, out RegistryValueType registryValue))
                    throw new ArgumentException("Bad value sent for the Item Value Type " + valueType, nameof(valueType));
                return registryValue;
            }
            catch (Exception ex)
            {
                // Both the ArgumentException above and any other error are rewrapped into a plain
                // Exception whose message names the value and the inner exception's type and text.
                throw new Exception("Bad value sent for the Item Value Type " + valueType + ": " + ex.GetType().Name + " : " + ex.Message);
            }
        }
    }
}
