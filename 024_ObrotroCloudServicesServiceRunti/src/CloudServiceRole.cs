using System;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Obrotro.CloudServices.ServiceRuntime
{
    /// <summary>
    /// Reads the role identity once, at construction, from the Azure role runtime. Outside a role
    /// environment every value is an empty string, never null.
    /// </summary>
    public class CloudServiceRole : IServiceRole
    {
        readonly string _deploymentId;
        readonly string _roleId;
        readonly string _roleName;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudServiceRole"/> class.
        /// </summary>
        public CloudServiceRole()
        {
            // The identity is captured here and not refreshed later, so instances created before
            // the runtime is available keep the empty values.
            if (RoleEnvironment.IsAvailable)
            {
                _deploymentId = RoleEnvironment.DeploymentId;
                _roleId = RoleEnvironment.CurrentRoleInstance.Id;
                _roleName = RoleEnvironment.CurrentRoleInstance.Role.Name;
            }
            else
            {
                _deploymentId = String.Empty;
                _roleId = String.Empty;
                _roleName = String.Empty;

            }
        }

        /// <summary>
        /// Get Deployment ID
        /// </summary>
        public string DeploymentId()
        {
            return _deploymentId;
        }

        /// <summary>
        /// Get Role Id
        /// </summary>
        public string RoleId()
        {
            return _roleId;
        }
        /// <summary>
        /// Get Role name
        /// </summary>
        public string RoleName()
        {
            return _roleName;
        }
        /// <summary>
        /// Check if role environment exists.
        /// </summary>
        public bool EnvironmentExists()
        {
            // This is queried live on each call, unlike the three cached identity values.
            return RoleEnvironment.IsAvailable;

        }
    }
}
