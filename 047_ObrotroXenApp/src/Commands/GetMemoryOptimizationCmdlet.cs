/*
 * Gets memory optimization data for servers named by the caller, with wildcards allowed.
 * ProcessRecordInternal resolves the names through the base class's EnumServers, sends the
 * resulting server names in a new ServerTaskParams to the server service, reports errors and
 * writes each result.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the memory optimization data of servers.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.MemoryOptimization, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAMemoryOptimizationInfo))]
    [Example("C:\\PS>{0} Server1", 1)]
    [RelatedLink(typeof(GetServerCmdlet))]
    public class GetMemoryOptimizationCmdlet : GetServerCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] ServerName { get => InputParams.Name; set => InputParams.Name = value; }

        protected override void ProcessRecordInternal()
        {
            // The new query carries the bound set name and only the resolved server names, not the
            // raw input.
            ServerTaskParams parameters = new ServerTaskParams { ParameterSetName = ParameterSetName };
            parameters.Servers = EnumServers().Select(server => server.ServerName).ToArray();
            GetMemoryOptimizationResults results = GetService<IServerTasks>().GetMemoryOptimization(parameters);
            CheckImaError(results.ErrorItems);
            // Passing true writes each memory optimization entry separately.
            WriteObject(results.MemoryOptimizations, true);
        }
    }
}
