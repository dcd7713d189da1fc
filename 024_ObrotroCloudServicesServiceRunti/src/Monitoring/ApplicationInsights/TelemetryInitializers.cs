/*
 * Fills in context on each Application Insights telemetry item before it is sent: the cloud role
 * name, the operation id from the current Activity, and a fixed set of custom properties. Each
 * initializer only fills a value that is empty or missing, so anything already set on the item is
 * kept.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Obrotro.CloudServices.Monitoring.ApplicationInsights
{
    /// <summary>
    /// Names the component (the cloud role) that sends the telemetry.
    /// </summary>
    public sealed class ComponentNameTelemetryInitializer : ITelemetryInitializer
    {
        private readonly string _componentName;

        public ComponentNameTelemetryInitializer(string componentName)
        {
            _componentName = componentName;
        }

        public void Initialize(ITelemetry telemetry)
        {
            // An explicitly set role name wins over the configured component name.
            if (string.IsNullOrEmpty(telemetry.Context.Cloud.RoleName))
            {
                telemetry.Context.Cloud.RoleName = _componentName;
            }
        }
    }

    /// <summary>
    /// Ties telemetry to the operation (activity) in which it is sent.
    /// </summary>
    public sealed class OperationIdTelemetryInitializer : ITelemetryInitializer
    {
        public void Initialize(ITelemetry telemetry)
        {
            var activity = Activity.Current;
            // Without a current Activity there is nothing to correlate with, so the item is left
            // unchanged.
            if (activity != null && string.IsNullOrEmpty(telemetry.Context.Operation.Id))
            {
                // RootId is the same for nested child activities, so all telemetry from one
                // operation shares one id.
                telemetry.Context.Operation.Id = activity.RootId;
            }
        }
    }

    /// <summary>
    /// Adds fixed context properties (e.g. the service name and instance) to every telemetry item.
    /// </summary>
    public sealed class ContextPropertiesTelemetryInitializer : ITelemetryInitializer
    {
        private readonly IDictionary<string, string> _properties;

        public ContextPropertiesTelemetryInitializer(IDictionary<string, string> properties)
        {
            _properties = properties;
        }

        public void Initialize(ITelemetry telemetry)
        {
            // Items without a property bag are skipped.
            if (!(telemetry is ISupportProperties withProperties))
            {
                return;
            }

            foreach (var property in _properties)
            {
                // Add throws on an existing key; this check avoids that and keeps the item's own
                // value.
                if (!withProperties.Properties.ContainsKey(property.Key))
                {
                    withProperties.Properties.Add(property.Key, property.Value);
                }
            }
        }
    }
}
