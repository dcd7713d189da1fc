using System;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// Defines the service logger context.
    /// </summary>
    /// <remarks>
    /// This context object is optionally set on an <see cref="ServiceLogger"/> when used within the service runtime managed host. 
    /// It is a means of using the ServiceLogger outside of an ILivenessProbe.
    /// </remarks>
    [Obsolete("This interface has been deprecated. .")]
    public interface IServiceLoggerContext
    {
        /// <summary>
        /// Gets or sets the deployment identifier.
        /// </summary>
        /// <value>
        /// The deployment identifier.
        /// </value>
        string DeploymentId { get; set; }

        /// <summary>
        /// Gets or sets the service role instance identifier.
        /// </summary>
        /// <value>
        /// The service role instance identifier.
        /// </value>
        string RoleId { get; set; }

        /// <summary>
        /// Gets or sets the service role name.
        /// </summary>
        /// <value>
        /// The service role name.
        /// </value>
        string RoleName { get; set; }

        /// <summary>
        /// Gets or sets the customer filter using for isolation.
        /// </summary>
        /// <value>
        /// The customer filter or identifier applied to the operation.
        /// </value>
        string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the transaction identifier.
        /// </summary>
        /// <value>
        /// The transaction identifier.
        /// </value>
        string TransactionId { get; set; }

        /// <summary>
        /// Gets or sets the assembly version.
        /// </summary>
        /// <value>
        /// The assembly version.
        /// </value>
        string Version { get; set; }
    }
}
