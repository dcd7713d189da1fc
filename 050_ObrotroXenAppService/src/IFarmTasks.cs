using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Farm Contracts

    /// <summary>
    /// Service contract for Get-XAFarm.
    /// </summary>
    [ServiceContract]
    public interface IFarmTasks
    {
        /// <summary>
        /// Wrapper for Get-XAFarm; returns Farm object containing the XenApp server running locally.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetFarmResults GetFarm(GetFarmParams input);
    }
    #endregion
}
