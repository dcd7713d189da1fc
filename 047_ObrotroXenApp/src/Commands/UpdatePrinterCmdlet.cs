using System.Collections.Generic;
using System.Linq;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using PM = System.Management.Automation;


namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Updates VDA printers on servers.</para>
    /// <para type="description">This cmdlet updates VDA printers on the specified servers or update the printers created by a print server.</para>
    /// </summary>
    /// 
    [PM.Cmdlet(PM.VerbsData.Update, "XAPrinter", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [RelatedLink(typeof(GetPrintServerCmdlet))]
    [Example("C:\\PS>{0}", 1)]
    [Example("C:\\PS>{0} -ServerName SERVER1", 2)]
    [Example("C:\\PS>{0} -PrintServerName PRTSERVER -Credential $cred", 3)]
    public class UpdatePrinterCmdlet : GetServerCmdletBase
    {
        /// <summary><para type="description">The name of a server whose printers are to be updated.</para></summary>
        [PM.Parameter(Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [AcceptWildcard]
        public string[] ServerName { get { return InputParams.Name; } set { InputParams.Name = value; } }

        /// <summary><para type="description">The name of a print server whose printers are to be updated.</para></summary>
        [AcceptWildcard]
        [PM.Parameter(ParameterSetName = "ByAccount", Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [PM.ValidateNotNullOrEmpty]
        public string[] PrintServerName { get; set; }

        /// <summary>
        /// <para type="description">The account user name and domain credentials used to access print server infrastructure. 
        /// Note that the printer owner has a cached copy of these credentials</para>
        /// </summary>
        [PM.Parameter(ParameterSetName = "ByAccount", Mandatory = true), PM.Credential]
        public PM.PSCredential Credential { get; set; }

        /// <summary>
        /// Enumerates the processed print printer server names.
        /// </summary>
        private IEnumerable<string> EnumShouldProcessPrintServers()
        {
            // Only the ByAccount path calls this, and there PrintServerName is mandatory and
            // non-empty, so the loop always has input.
            foreach(string printServerName in PrintServerName)
            {
                if (ShouldProcess(printServerName))
                {
                    WriteVerbose(LocalizedStrings.ProcessingServerName(printServerName));
                    yield return printServerName;
                }
            }
        }

        /// <summary>
        /// Processes the cmdlet's execution.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            IPrinterTasks imaPrint = GetService<IPrinterTasks>();

            // Credential belongs only to the ByAccount set, so in the ByName set it is unbound
            // when converted here.
            var updateArgs = new UpdatePrintServerParams {
                                                            ParameterSetName = this.ParameterSetName,
                                                            Credential = DataConverter.ToObrotroCredential(Credential)
                                                         };

            if (ParameterSetName == "ByName")
            {
                // With no ServerName the request targets the whole farm. One confirmation for the
                // farm replaces the per-server prompts, and updateArgs.ServerName stays unset.
                if(ServerName == null)
                {
                    if(!ShouldProcess(LocalizedStrings.Farm))
                    {
                        return;
                    }
                }
                else
                {
                    // This uses the base class's per-server confirmation. Only the ServerName of
                    // each confirmed server is sent on.
                    var serversToProcess = EnumShouldProcessServers().ToArray();
                    // If every server was declined, the update is not sent at all.
                    if (serversToProcess.Length == 0)
                    {
                        return;
                    }

                    updateArgs.ServerName = serversToProcess.Select(srv => srv.ServerName).ToArray();
                }
            }
            else
            {
                // ByAccount path: each print server is confirmed separately, and only the
                // confirmed names are sent along with the credential.
                var printServersToProcess = EnumShouldProcessPrintServers().ToArray();
                if (printServersToProcess.Length == 0)
                {
                    return;
                }

                updateArgs.ServerName = printServersToProcess;
            }

            TaskResults result = imaPrint.UpdatePrintServer(updateArgs);
            // Errors are reported per item, which allows a partial update to complete for the
            // remaining servers.
            CheckImaError(result.ErrorItems);
        }
    }
}
