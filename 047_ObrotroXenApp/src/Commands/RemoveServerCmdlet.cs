/*
 * Removes the servers chosen by name pattern or piped in, each after confirmation, with a single
 * RemoveServer request carrying their names. A removed server can no longer be read, so the server
 * objects are collected first. PassThru then writes those objects, keeping only the ones the
 * service reports as removed.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Removes servers from the farm. With PassThru it writes the servers that were removed, as
    /// they were read before the removal.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, ObrotroNouns.Server, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAServer))]
    [Example("C:\\PS>{0} Server1", 1)]
    [RelatedLink(typeof(GetServerCmdlet))]
    public class RemoveServerCmdlet : GetServerCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] ServerName { get => InputParams.Name; set => InputParams.Name = value; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject { get => InputParams.InputServer; set => InputParams.InputServer = value; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            // A server cannot be read once it is removed, so PassThru reads the servers first.
            XAServer[] servers = (PassThru && ParameterSetName == ObrotroParameterSets.Name
                ? EnumServers(this, ParameterSetName).Where(server => ShouldProcess(server.ServerName))
                : EnumShouldProcessServers()).ToArray();
            // Nothing is sent when nothing matched or every server was declined, which includes
            // WhatIf.
            if (servers.Length == 0)
            {
                return;
            }

            ServerTaskParams parameters = new ServerTaskParams { ParameterSetName = ParameterSetName };
            // The service receives only server names; the objects are kept locally for PassThru.
            parameters.Servers = servers.Select(server => server.ServerName).ToArray();
            TaskResults results = GetService<IServerTasks>().RemoveServer(parameters);
            CheckImaError(results.ErrorItems);
            if (PassThru)
            {
                // A server whose removal failed is left out. For example, with Server1 and Server2
                // confirmed and PassthruItems holding only Server1, only Server1 is written.
                WriteObject(servers.Where(server => results.PassthruItems.Contains(server.ServerName)), true);
            }
        }
    }
}
