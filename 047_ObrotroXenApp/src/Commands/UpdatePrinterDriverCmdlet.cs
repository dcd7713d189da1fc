/*
 * Refreshes the farm's printer driver records in one of two ways. Chosen servers, taken by name
 * with wildcards or as server objects, are confirmed one by one through the base class. With no
 * names, the farm as a whole is confirmed once. Either way the printer service gets one
 * UpdatePrinterDriver call.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Updates the farm's record of the printer drivers installed on servers; without names, on
    /// every server of the farm.
    /// </summary>
    [Cmdlet(VerbsData.Update, ObrotroNouns.PrinterDriver, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(null)]
    [Example("C:\\PS>{0} Server1", 1)]
    [RelatedLink(typeof(GetPrinterDriverCmdlet))]
    public class UpdatePrinterDriverCmdlet : GetServerCmdletBase
    {
        /// <summary>
        /// Optional: leaving it out in the Name set is what selects the whole-farm branch.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] ServerName { get => InputParams.Name; set => InputParams.Name = value; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject { get => InputParams.InputServer; set => InputParams.InputServer = value; }

        protected override void ProcessRecordInternal()
        {
            // No names asks the service to update every server of the farm.
            UpdatePrintServerParams parameters = new UpdatePrintServerParams { ParameterSetName = ParameterSetName };
            if (ServerName != null || ParameterSetName == ObrotroParameterSets.Object)
            {
                // Server objects and matched names are reduced to their names; if none are
                // confirmed the service is not called.
                parameters.ServerName = EnumShouldProcessServers().Select(server => server.ServerName).ToArray();
                if (parameters.ServerName.Length == 0)
                {
                    return;
                }
            }
            else if (!ShouldProcess(LocalizedStrings.Farm))
            {
                return;
            }

            // In the farm branch parameters.ServerName is never assigned and stays null.
            TaskResults results = GetService<IPrinterTasks>().UpdatePrinterDriver(parameters);
            CheckImaError(results.ErrorItems);
        }
    }
}
