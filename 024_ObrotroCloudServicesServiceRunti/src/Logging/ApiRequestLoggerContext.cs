/*
 * Holds the per-request values that ApiRequestLogger writes into each log line; every value is a
 * settable string that is read again each time a line is composed.
 */
namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    public sealed class ApiRequestLoggerContext
    {
        /// <summary>
        /// Takes the deployment id, role id and role name from Role.Instance; every other value
        /// stays null until it is set.
        /// </summary>
        public ApiRequestLoggerContext()
            : this(Role.Instance.DeploymentId,
                  Role.Instance.RoleId,
                  Role.Instance.RoleName)
        {
        }

        internal ApiRequestLoggerContext(
            string deploymentId,
            string roleId,
            string roleName)
        {
            DeploymentId = deploymentId;
            RoleId = roleId;
            RoleName = roleName;
        }
        public string DeploymentId { get; set; }
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        public string CustomerId { get; set; }
        public string TransactionId { get; set; }
        public string AcceptLanguage { get; set; }
        public string RequestMethod { get; set; }
        public string AbsoluteUri { get; set; }
        public string RefererHeader { get; set; }
        public string UserAgent { get; set; }
        /// <summary>
        /// This value through ServiceProfile, plus AcceptLanguage, is left out of the line when
        /// null or empty; the other values are always written, with an empty value when null.
        /// </summary>
        public string CallerServiceName { get; set; }
        public string CallerServiceInstanceId { get; set; }
        public string CallerIp { get; set; }
        public string TokenUserId { get; set; }
        public string TokenUserPrincipal { get; set; }
        public string ServiceProfile { get; set; }
        public string Version { get; set; }
    }
}
