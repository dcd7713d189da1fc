using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Adds a driver of a source server to the auto-replication list: the same job as
    /// New-XAAutoReplicatedPrinterDriver, under the verb that the SDK's command classes use.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, ObrotroNouns.AutoReplicatedPrinterDriver, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAAutoReplicatedPrinterDriver))]
    [Example("C:\\PS>{0} -DriverName DRIVER1 -SourceServerName SERVER1", 1)]
    [RelatedLink(typeof(GetAutoReplicatedPrinterDriverCmdlet))]
    [RelatedLink(typeof(RemoveAutoReplicatedPrinterDriverCmdlet))]
    public class AddAutoReplicatedPrinterDriverCmdlet : NewAutoReplicatedPrinterDriverCmdlet
    {
    }
}
