using System.Management.Automation;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Get a list of print servers.
    /// </para>
    /// <para type="description">
    /// Get a list of print servers which are currently configured for the farm.
    /// </para>
    /// </summary>
    [RelatedLink(typeof(RemovePrintServerCmdlet))]
    [RelatedLink(typeof(ImportPrintServerCmdlet))]
    [Example("C:\\PS>{0}", 1)]
    [Cmdlet("Get", "XAPrintServer", DefaultParameterSetName = "ByName")]
    public class GetPrintServerCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// <para type="description">
        /// Specifies one or more print server names. The names can include wildcards. 
        /// If this parameter is not specified, the cmdlet returns a list of all print servers in the farm.
        /// </para>
        /// </summary>
        [Parameter(ParameterSetName = "ByName", Position = 0, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmptyAttribute()]
        public string[] ServerName { get { return Input.ServerName; } set { Input.ServerName = value; } }

        /// <summary>
        /// Both parameter properties read and write this instance, so PowerShell binding fills the
        /// request directly. The same instance is reused for every pipeline record.
        /// </summary>
        private GetPrintServerParams Input = new GetPrintServerParams();

        #region Methods

        protected override void ProcessRecordInternal()
        {
            IPrinterTasks service = this.GetService<IPrinterTasks>();

            // This is set on every record because Input lives as long as the cmdlet instance.
            Input.ParameterSetName = this.ParameterSetName;
            var results = service.GetPrintServer(Input);

            CheckImaError(results.ErrorItems);
            // Passing true writes each server as its own pipeline object rather than one
            // collection.
            WriteObject(results.Servers, true);
        }

        #endregion
    }
}
