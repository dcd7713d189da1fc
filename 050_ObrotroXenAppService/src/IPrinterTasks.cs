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

        /// <summary>
        /// Wrapper for Get-XAPrinter.
        /// </summary>
        [OperationContract]
        GetPrinterResults GetPrinter(GetPrinterParams input);

        /// <summary>
        /// Wrapper for Update-XAPrinter; reads the printers of print servers again.
        /// </summary>
        [OperationContract]
        TaskResults UpdatePrintServer(UpdatePrintServerParams input);

        /// <summary>
        /// Wrapper for Get-XAPrintServer.
        /// </summary>
        [OperationContract]
        GetPrintServerResults GetPrintServer(GetPrintServerParams input);

        /// <summary>
        /// Wrapper for Import-XAPrintServer.
        /// </summary>
        [OperationContract]
        TaskResults ImportPrintServer(ImportPrintServerParams input);

        /// <summary>
        /// Wrapper for Remove-XAPrintServer.
        /// </summary>
        [OperationContract]
        TaskResults RemovePrintServer(ImportPrintServerParams input);

        /// <summary>
        /// Wrapper for Get-XAClientPrinter.
        /// </summary>
        [OperationContract]
        GetClientPrinterResults GetClientPrinter(GetClientPrinterParams input);

        /// <summary>
        /// Wrapper for New-XAClientPrinter.
        /// </summary>
        [OperationContract]
        TaskResults NewClientPrinter(NewClientPrinterParams input);

        /// <summary>
        /// Wrapper for Remove-XAClientPrinter.
        /// </summary>
        [OperationContract]
        TaskResults RemoveClientPrinter(GetClientPrinterParams input);

        /// <summary>
        /// Wrapper for Reset-XAClientPrinter.
        /// </summary>
        [OperationContract]
        TaskResults ResetClientPrinter(GetClientPrinterParams input);

        /// <summary>
        /// Wrapper for Get-XASessionPrinter; gets the session printers of policies, by policy and
        /// printer name.
        /// </summary>
        [OperationContract]
        GetSessionPrinterResults GetSessionPrinter(GetSessionPrinterParams input);

        /// <summary>
        /// Wrapper for Add-XASessionPrinter; adds a session printer to a policy.
        /// </summary>
        [OperationContract]
        TaskResults AddSessionPrinter(SetSessionPrinterParams input);

        /// <summary>
        /// Wrapper for Set-XASessionPrinter; changes the settings of a policy's session printer.
        /// </summary>
        [OperationContract]
        TaskResults SetSessionPrinter(SetSessionPrinterParams input);

        /// <summary>
        /// Wrapper for Remove-XASessionPrinter; removes session printers from their policy.
        /// </summary>
        [OperationContract]
        TaskResults RemoveSessionPrinter(RemoveSessionPrinterParams input);

        /// <summary>
        /// Wrapper for Get-XAPrinterDriverCompatibility.
        /// </summary>
        [OperationContract]
        GetPrinterDriverCompatibilityResults GetPrinterDriverCompatibility(GetPrinterDriverCompatibilityParams input);

        /// <summary>
        /// Wrapper for New-XAPrinterDriverCompatibility.
        /// </summary>
        [OperationContract]
        TaskResults NewPrinterDriverCompatibility(NewPrinterDriverCompatibilityParams input);

        /// <summary>
        /// Wrapper for Set-XAPrinterDriverCompatibility.
        /// </summary>
        [OperationContract]
        TaskResults SetPrinterDriverCompatibility(SetPrinterDriverCompatibilityParams input);

        /// <summary>
        /// Wrapper for Remove-XAPrinterDriverCompatibility.
        /// </summary>
        [OperationContract]
        TaskResults RemovePrinterDriverCompatibility(GetPrinterDriverCompatibilityParams input);

        /// <summary>
        /// Wrapper for Get-XAPrinterDriverMapping.
        /// </summary>
        [OperationContract]
        GetPrinterDriverMappingResults GetPrinterDriverMapping(GetPrinterDriverMappingParams input);

        /// <summary>
        /// Wrapper for New-XAPrinterDriverMapping.
        /// </summary>
        [OperationContract]
        TaskResults NewPrinterDriverMapping(NewPrinterDriverMappingParams input);

        /// <summary>
        /// Wrapper for Set-XAPrinterDriverMapping.
        /// </summary>
        [OperationContract]
        TaskResults SetPrinterDriverMapping(SetPrinterDriverMappingParams input);

        /// <summary>
        /// Wrapper for Remove-XAPrinterDriverMapping.
        /// </summary>
        [OperationContract]
        TaskResults RemovePrinterDriverMapping(GetPrinterDriverMappingParams input);
    }

    #endregion
}
