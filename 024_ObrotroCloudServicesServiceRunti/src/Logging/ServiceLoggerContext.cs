using Obrotro.CloudServices.ServiceRuntime.Context;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// Defines a set of information belonged to the logger context.
    /// </summary>
    public sealed class ServiceLoggerContext : IServiceLoggerContext
    {
        /// <summary>
        /// Gets or sets the Deployment Id.
        /// </summary>
        public string DeploymentId { get; set; }

        /// <summary>
        /// Gets or sets the Role Id.
        /// </summary>
        public string RoleId { get; set; }

        /// <summary>
        /// Gets or sets the Role Name.
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// Customer id.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Correlates log lines for one transaction; left empty by the constructor, so callers must
        /// set it or the TransactionId field is written blank.
        /// </summary>
        public string TransactionId { get; set; }

        /// <summary>
        /// Set from the service context so every log line can be matched to the deployed build.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// initialize service runtime context
        /// </summary>
        public ServiceLoggerContext()
        {
            // Initialize the context for service runtime client console logger
            // Due to client console application does not have a role resolver, but logger require
            // a DeploymentId, RoleId, RoleName etc, we use below code to initialize the context
            Role.Instance.ServiceRoleResolverType = Role.Instance.ServiceRoleResolverType ?? typeof(CloudServiceRole);
            // These read the role after the resolver type is guaranteed to be set, so they must
            // stay below the assignment above.
            DeploymentId = Role.Instance.DeploymentId;
            RoleId = Role.Instance.RoleId;
            RoleName = Role.Instance.RoleName;

            // Read once at construction; a later change to the service context version is not
            // picked up.
            Version = ServiceContext.Version;
        }
    }
}
