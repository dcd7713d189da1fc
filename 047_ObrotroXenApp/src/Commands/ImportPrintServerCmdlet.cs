using System.Management.Automation;
using System.Linq;
using System.Collections.Generic;
using Obrotro.XenApp.Core;
using System.Collections;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Import print servers.
    /// </para>
    /// <para type="description">
    /// Import one or more print servers into the farm using the specified credentials.
    /// The imported print servers are returned by the cmdlet.
    /// </para>
    /// </summary>
    [RelatedLink(typeof(RemovePrintServerCmdlet))]
    [RelatedLink(typeof(GetPrinterCmdlet))]
    [Example("C:\\PS>{0} PRINTSERVER1", 1)]
    [Cmdlet("Import", "XAPrintServer", SupportsShouldProcess = true)]
    public class ImportPrintServerCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// <para type="description">
        /// Specifies one or more names of the print servers to import.
        /// </para>
        /// </summary>
        [AcceptWildcard]
        [Parameter(ParameterSetName = "ByServerName", Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmptyAttribute()]
        public string[] ServerName { get; set; }

        /// <summary>
        /// <para type="description">
        /// Specifies the credential which will be used to import the print servers.
        /// </para>
        /// </summary>
        [Credential()]
        [Parameter(Mandatory = true)]
        public PSCredential Credential { get; set; }

        /// <summary>
        /// Iterates ServerName exactly as given. Names are not expanded against the farm here, so
        /// each prompt shows the raw argument.
        /// </summary>
        private IEnumerable<string> EnumShouldProcessServers()
        {
            foreach (string serverName in ServerName)
            {
                if (ShouldProcess(serverName))
                {
                    WriteVerbose(LocalizedStrings.ProcessingServerName(serverName));
                    yield return serverName;
                }
            }
        }

        /// <summary>
        /// Reads back the servers that the service reports as imported and writes them to the
        /// pipeline. This is the cmdlet's only output.
        /// </summary>
        private void EnumPrintServers(string[] servers)
        {
            // With nothing imported, no lookup is made and nothing is written.
            if (servers == null || servers.Length == 0) return;

            IPrinterTasks service = this.GetService<IPrinterTasks>();

            //get the Printer Server to passthru...
            var p = new GetPrintServerParams { ParameterSetName = "ByName", ServerName = servers };

            // The follow-up query goes by name, so the output reflects the farm's state after the
            // import.
            GetPrintServerResults result = service.GetPrintServer(p);

            CheckImaError(result.ErrorItems);
            WriteObject(result.Servers, true);
        }

        protected override void ProcessRecordInternal()
        {
            IPrinterTasks service = this.GetService<IPrinterTasks>();

            var input = new ImportPrintServerParams 
            { 
                ParameterSetName = this.ParameterSetName,
                Credential = DataConverter.ToObrotroCredential(this.Credential)
            };

            // ToArray runs every confirmation prompt before the import. If no server is confirmed,
            // the import call is skipped.
            var shouldPrcs = EnumShouldProcessServers().ToArray();
            if (shouldPrcs.Length == 0) return;

            input.ServerName = shouldPrcs.Select(srv => srv).ToArray();

            TaskResults results = service.ImportPrintServer(input);
            // Import errors are reported before the follow-up lookup of the imported servers.
            CheckImaError(results.ErrorItems);
            EnumPrintServers(results.PassthruItems);
        }
    }
}
