using System.Collections.Generic;
using System.Linq;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using PM = System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Removes an advertised print server from a XenApp Server.</para>
    /// <para type="description">This cmdlet removes a print server from a XenApp server.
    /// <para>A print server acts as a provider of printer creation, redirection, auto-creation, and client driver installation.</para>
    /// </para>
    /// </summary>
    /// 
    [PM.Cmdlet(PM.VerbsCommon.Remove, "XAPrintServer", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [RelatedLink(typeof(GetPrinterCmdlet))]
    [RelatedLink(typeof(ImportPrintServerCmdlet))]
    [Example("C:\\PS>{0} PRINTSERVER1", 1)]
    public class RemovePrintServerCmdlet : ObrotroCmdletBase
    {
        /// <summary><para type="description">The name of a print server to remove.</para></summary>
        [AcceptWildcard]
        [PM.Parameter(Position = 0, Mandatory = true, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [PM.ValidateNotNullOrEmpty]
        public string[] ServerName { get; set; }

        /// <summary><para type="description">When the PassThru parameter is specified, 
        /// the cmdlet will output objects of type <see cref="PrintServer"/> corresponding to print servers that were actually removed.</para></summary>
        [PM.Parameter]
        public PM.SwitchParameter PassThru { get; set; }

        /// <summary>
        /// Enumerates the processed print printer server names.
        /// </summary>
        private IEnumerable<string> EnumShouldProcessServers()
        {
            // Each name gets its own confirmation, so under -WhatIf or a declined prompt that name
            // is left out of the removal request instead of stopping the whole command.
            foreach (string srv in ServerName)
            {
                if(ShouldProcess(srv))
                {
                    WriteVerbose(LocalizedStrings.ProcessingServerName(srv));
                    // The iterator is lazy, so prompts appear only when the caller enumerates it;
                    // the ToArray below collects every confirmation before any removal starts.
                    yield return srv;
                }
            }
        }

        /// <summary>
        /// Processes the cmdlet execution.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            var imaPrint = GetService<IPrinterTasks>();

            var removeArguments = new ImportPrintServerParams { ParameterSetName = this.ParameterSetName };

            var serversToProcess = EnumShouldProcessServers().ToArray();
            // When every name was declined, no service call is made and nothing is written, even
            // with PassThru.
            if(serversToProcess.Length == 0)
            {
                return;
            }

            removeArguments.ServerName = serversToProcess.Select(srv => srv).ToArray();

            var result = imaPrint.RemovePrintServer(removeArguments);
            // Errors the service reports for individual servers go to CheckImaError before any
            // passthru output is written.
            CheckImaError(result.ErrorItems);

            if(PassThru)
            {
                // Passing true enumerates the collection, so each removed print server reaches the
                // pipeline as its own object.
                WriteObject(result.PassthruItems, true);
            }
        }
    }
}
