using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Policy Tasks Contracts
    /// <summary>
    /// Service contract for policy tasks.
    /// </summary>
    [ServiceContract]
    public interface IPolicyTasks
    {
        /// <summary>
        /// Wrapper for Get-XAPolicy; gets the policies applied to servers in a IMA system.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetPolicyResults GetPolicy(GetPolicyParams input);

        /// <summary>
        /// Wrapper for Remove-XAPolicy; removes a policy from a farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemovePolicy(PolicyTaskParams input);

        /// <summary>
        /// Wrapper for New-XAPolicy; create a new policy.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults NewPolicy(PolicyTaskParams input);

        /// <summary>
        /// Wrapper for Set-XAPolicy; set the policy configurations.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SetPolicy(PolicyTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAPolicyFilter; gets filter data about the policies applied to servers in a IMA system.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetPolicyFilterResults GetPolicyFilter(PolicyFilterTaskParams input);

        /// <summary>
        /// Wrapper for Set-XAPolicyFilter; modifies filter settings of a policy.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SetPolicyFilter(PolicyFilterTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAPolicyConfiguration; gets the enabled settings of a policy and returns the setting/value pairs.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetPolicyConfigurationResults GetPolicyConfiguration(PolicyConfigurationTaskParams input);

        /// <summary>
        /// Wrapper for Set-XAPolicyConfiguration; enables policy settings on a policy.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SetPolicyConfiguration(PolicyConfigurationTaskParams input);

        /// <summary>
        /// Wrapper for Search-XAPolicy; gets the access control policy settings for a user.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        SearchPolicyResults SearchPolicy(SearchPolicyParams input);

        /// <summary>
        /// Wrapper for Get-XAResultantPolicy; gets a summary of the policy settings effective for a user.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetPolicyConfigurationResults GetResultantPolicy(GetPolicyParams input);

        /// <summary>
        /// Wrapper for Copy-XAPolicy; creates a new policy based on settings from the specified template policy.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults DuplicatePolicy(PolicyTaskParams input);
    }

    #endregion
}
