/*
 * Lists printer drivers on the farm's auto-replication list, filtered by driver name (wildcards
 * allowed) and source server, or taken from piped driver objects. All parameters feed one
 * GetAutoReplicatedPrinterDriverParams. The cmdlet tags it with the bound parameter set, calls the
 * printer service, reports errors and writes each driver it returns.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the printer drivers on the farm's auto-replication list, by driver name and source
    /// server or as the objects given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.AutoReplicatedPrinterDriver, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAAutoReplicatedPrinterDriver))]
    [Example("C:\\PS>{0}", 1)]
    [RelatedLink(typeof(NewAutoReplicatedPrinterDriverCmdlet))]
    [RelatedLink(typeof(RemoveAutoReplicatedPrinterDriverCmdlet))]
    public class GetAutoReplicatedPrinterDriverCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// Because the field is readonly, the properties always write into the same params object,
        /// but its fields still change on every bind.
        /// </summary>
        private readonly GetAutoReplicatedPrinterDriverParams input = new GetAutoReplicatedPrinterDriverParams();

        /// <summary>
        /// This parameter is optional. A run with no arguments, as in the help example, binds the
        /// default Name set and leaves DriverName and ServerName null in the query.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        public string[] DriverName
        {
            get { return input.DriverName; }
            set { input.DriverName = value; }
        }

        [Parameter(Position = 1, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ServerName
        {
            get { return input.ServerName; }
            set { input.ServerName = value; }
        }

        /// <summary>
        /// This is the only set that takes whole objects from the pipeline. The objects travel to
        /// the service inside the query and are not resolved here.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAAutoReplicatedPrinterDriver[] InputObject
        {
            get { return input.InputObject; }
            set { input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            input.ParameterSetName = ParameterSetName;
            GetAutoReplicatedPrinterDriverResults results = GetService<IPrinterTasks>().GetAutoReplicatedPrinterDriver(input);
            // The return value of CheckImaError is ignored, so any drivers that came back are
            // still written one per pipeline object.
            CheckImaError(results.ErrorItems);
            WriteObject(results.Drivers, true);
        }
    }
}
