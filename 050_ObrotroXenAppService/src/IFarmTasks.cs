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

        /// <summary>
        /// Whether the IMA service on this server is running and its network is initialized; the
        /// in-process cmdlets check it before any other call.
        /// </summary>
        bool IsImaNetInitialized();

        /// <summary>
        /// Wrapper for Get-XAFarmConfiguration.
        /// </summary>
        [OperationContract]
        GetFarmConfigurationResults GetFarmConfiguration(FarmConfigurationTaskParams input);

        /// <summary>
        /// Wrapper for Set-XAFarmConfiguration.
        /// </summary>
        [OperationContract]
        TaskResults SetFarmConfiguration(FarmConfigurationTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAHmrTest.
        /// </summary>
        [OperationContract]
        GetHmrTestResults GetHmrTest(GetHmrTestParams input);

        /// <summary>
        /// Wrapper for New-XAHmrTest.
        /// </summary>
        [OperationContract]
        TaskResults NewHmrTest(HmrTestTaskParams input);

        /// <summary>
        /// Wrapper for Set-XAHmrTest and Rename-XAHmrTest.
        /// </summary>
        [OperationContract]
        TaskResults SetHmrTest(HmrTestTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAHmrTest.
        /// </summary>
        [OperationContract]
        TaskResults RemoveHmrTest(HmrTestTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAVirtualIPRange.
        /// </summary>
        [OperationContract]
        GetVirtualIPRangeResults GetVirtualIPRange(GetFarmParams input);

        /// <summary>
        /// Wrapper for New-XAVirtualIPRange.
        /// </summary>
        [OperationContract]
        TaskResults NewVirtualIPRange(VirtualIPRangeTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAVirtualIPRange.
        /// </summary>
        [OperationContract]
        TaskResults RemoveVirtualIPRange(VirtualIPRangeTaskParams input);

        /// <summary>
        /// Wrapper for Test-XALicenseServer.
        /// </summary>
        [OperationContract]
        TaskResults TestLicenseServer(LicenseServerParams input);
    }
    #endregion
}
