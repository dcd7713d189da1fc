/*
 * Removes printer driver mappings, chosen by client driver name or piped in as objects, and can
 * write the removed ones back. Bound parameters fill the Input query directly.
 * ProcessRecordInternal resolves Input through
 * GetPrinterDriverMappingCmdlet.EnumShouldProcessDrivers, sends the result to the service and, for
 * PassThru, matches the returned names to it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    [CmdletAttribute(VerbsCommon.Remove, "XAPrinterDriverMapping", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} -ClientDriverName DRIVER1", 1)]
    [RelatedLink(typeof(GetPrinterDriverMappingCmdlet))]
    [RelatedLink(typeof(NewPrinterDriverMappingCmdlet))]

    public class RemovePrinterDriverMappingCmdlet : ObrotroCmdletBase
    {
        #region Client Printer Parameters
        
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string[] ClientDriverName
        {
            get { return Input.ClientDriverName; }
            set { Input.ClientDriverName = value; }
        }

        [Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAPrinterDriverMapping[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        [Parameter]
        public SwitchParameter PassThru { get; set; }
        #endregion

        /// <summary>
        /// Because the ClientDriverName and InputObject setters write into this one instance, it is
        /// shared by every record of a pipeline run.
        /// </summary>
        GetPrinterDriverMappingParams Input = new GetPrinterDriverMappingParams();

        protected override void ProcessRecordInternal()
        {
            IPrinterTasks service = GetService<IPrinterTasks>();
            Input.ParameterSetName = ParameterSetName;
            // An empty result, such as when no name matches, ends the record before any service
            // call.
            XAPrinterDriverMapping[] removedPrinters = GetPrinterDriverMappingCmdlet.EnumShouldProcessDrivers(this, Input).ToArray();
            if (removedPrinters.Length == 0)
                return;
            // ParameterSetName is fixed to ByObject because only InputObject is filled here,
            // whichever parameter set the user bound.
            GetPrinterDriverMappingParams getInput = new GetPrinterDriverMappingParams
            {
                ParameterSetName = "ByObject",
                InputObject = removedPrinters.Select(drv => drv).ToArray()
            };
            TaskResults getResults = service.RemovePrinterDriverMapping(getInput);
            CheckImaError(getResults.ErrorItems);
            if (PassThru)
            {
                foreach (string driverName in getResults.PassthruItems)
                {
                    var name = driverName;
                    // Returned names are matched on ClientDriverName. When several removed
                    // mappings share a name, only the first of them is written for each returned
                    // name.
                    var xapd = removedPrinters.Where(p => p.ClientDriverName == name).FirstOrDefault();
                    if (xapd != null)
                        WriteObject(xapd);
                }
            }
        }
    }
}
