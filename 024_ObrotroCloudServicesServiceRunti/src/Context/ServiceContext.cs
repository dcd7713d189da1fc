using System;
using System.Collections.Generic;
using System.Resources;
using Obrotro.CloudServices.Logging;
using Microsoft.ApplicationInsights.Extensibility;
using Obrotro.CloudServices.Monitoring.ApplicationInsights;
using Obrotro.CloudServices.ServiceRuntime.Configuration;

namespace Obrotro.CloudServices.ServiceRuntime.Context
{
    /// <summary>
    /// The context for a service call.
    /// </summary>
    public class ServiceContext
    {
        /// <summary>
        /// Cached after the first read so the assembly version is looked up only once.
        /// </summary>
        private static string _version;

        /// <summary>
        /// Gets the active context.
        /// </summary>
        public static ServiceContext Current { get; private set; }

        /// <summary>
        /// Gets the logger for the duration of this context.
        /// </summary>
        public ILogger Logger { get; }

        /// <summary>
        /// Gets or sets the log.
        /// </summary>
        public ILogger Log { get; set; }
    
        /// <summary>
        /// Creates a new context with the provided logger.
        /// </summary>
        /// <param name="logger">The logger to be used by the context.</param>
        /// <returns>An instance of ServiceContext.</returns>
        public static ServiceContext Create(ILogger logger)
        {
            return new ServiceContext(logger);
        }

        /// <summary>
        /// Initializes a new instance of the ServiceContext class.
        /// </summary>
        /// <param name="logger">The logger to be used by the context.</param>
        protected ServiceContext(ILogger logger)
        {
            // Only one context may exist per process; a second construction throws so telemetry
            // initializers are not added twice.
            if (Current != null)
            {
                throw new InvalidOperationException();
            }

            // Current is set before the telemetry setup, so if that setup throws, Current still
            // points at this instance.
            Current = this;
            Logger = logger;

            // Without a role environment the key is empty and telemetry is not tied to a resource.
            TelemetryConfiguration.Active.InstrumentationKey = Role.Instance.EnvironmentExists ? ServiceConfiguration.Instance.GetSetting("Obrotro.WorkspaceServices.AppInsights.InstrumentationKey") : string.Empty;

            TelemetryConfiguration.Active.TelemetryInitializers.Add(new ComponentNameTelemetryInitializer(Role.Instance.EnvironmentExists ? Role.Instance.RoleName : "local"));
            TelemetryConfiguration.Active.TelemetryInitializers.Add(new OperationIdTelemetryInitializer());

            // The service name and instance properties are added only for the cloud service role
            // resolver.
            if (Role.Instance.ServiceRoleResolverType == typeof(CloudServiceRole))
            {
                var serviceName = Role.Instance.EnvironmentExists ? ServiceConfiguration.Instance.GetSetting("Obrotro.WorkspaceServices.AppInsights.ServiceName") : "local";
                var serviceInstance = serviceName;
                var roleId = Role.Instance.EnvironmentExists ? Role.Instance.RoleId : string.Empty;

                if (!string.IsNullOrWhiteSpace(roleId))
                {
                    // The part of the role id from the first underscore on is appended to the
                    // service name, e.g. "svc" and "abc_IN_0" give "svc_IN_0".
                    var delimiterIndex = roleId.IndexOf('_');
                    if (delimiterIndex >= 0)
                    {
                        serviceInstance = serviceInstance + roleId.Substring(delimiterIndex);
                    }
                }

                var contextProperties = new Dictionary<string, string>
                {
                    {"_ObrotroCloud.ServiceName", serviceName},
                    {"_ObrotroCloud.ServiceInstance", serviceInstance}
                };
                TelemetryConfiguration.Active.TelemetryInitializers.Add(new ContextPropertiesTelemetryInitializer(contextProperties));
            }
        }

        /// <summary>
        /// Not locked; concurrent first calls may each compute the version, which gives the same
        /// value.
        /// </summary>
        public static string Version => _version ?? (_version = ContextHelper.GetAssemblyVersion(typeof(ServiceContext)));
    }
}
