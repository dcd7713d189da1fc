/*
 * Role environment contract for deployment and role identity, plus the Operation and ServiceKey
 * enums; ServiceKey uses explicit values -1 and 0.
 */
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Obrotro.CloudServices.ServiceRuntime
{
    public interface IServiceRole
    {
        bool EnvironmentExists();

        string DeploymentId();
        string RoleId();
        string RoleName();
    }

    public enum Operation
    {
        None,
        Any 
    }

    public enum ServiceKey
    {
        NotRequired = -1,
        Required = 0
    }
}
