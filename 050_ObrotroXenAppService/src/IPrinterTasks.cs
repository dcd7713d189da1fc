using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Printer Tasks Contracts

    /// <summary>
    /// Service contract for printer driver tasks.
    /// </summary>
    [ServiceContract]
    public interface IPrinterTasks
    {
        /// <summary>
        /// Refreshes the farm's driver data from the named print server.
        /// </summary>
        [OperationContract]
        TaskResults UpdatePrinterDriver(UpdatePrintServerParams input);

        [OperationContract]
        GetPrinterDriverResults GetPrinterDriver(GetPrinterDriverParams input);

        [OperationContract]
        GetAutoReplicatedPrinterDriverResults GetAutoReplicatedPrinterDriver(GetAutoReplicatedPrinterDriverParams input);

        [OperationContract]
        TaskResults NewAutoReplicatedPrinterDriver(NewAutoReplicatedPrinterDriverParams input);

        /// <summary>
        /// Takes the same input as Get, so results from a Get can be passed back in for removal.
        /// </summary>
        [OperationContract]
        TaskResults RemoveAutoReplicatedPrinterDriver(GetAutoReplicatedPrinterDriverParams input);

        /// <summary>
        /// Copies drivers to each of the destination servers.
        /// </summary>
        [OperationContract]
        TaskResults ReplicatePrinterDriver(ReplicatePrinterDriverParams input);
    }

    #endregion
}
