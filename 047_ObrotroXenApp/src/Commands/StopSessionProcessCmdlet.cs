/*
 * Stops processes on servers. In the Name set each given process id on the one server is
 * confirmed, and in the Object set each process object is confirmed against its own server. Only
 * the confirmed ones go to the session service in a single StopSessionProcess call, whose errors
 * are reported through CheckImaError.
 */
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Ends session processes, chosen by server and process id or as the process objects given.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Stop, ObrotroNouns.SessionProcess, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(null)]
    [Example("C:\\PS>{0} SERVER1 1234", 1)]
    [RelatedLink(typeof(GetSessionProcessCmdlet))]
    public class StopSessionProcessCmdlet : ObrotroCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ServerName { get; set; }

        [Parameter(Mandatory = true, Position = 1, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public int[] ProcessId { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XASessionProcess[] InputObject { get; set; }

        protected override void ProcessRecordInternal()
        {
            // ServerName is copied in both sets, but it is unbound in the Object set; there, in
            // this method, each process object's own ServerName serves only to build its
            // confirmation text.
            StopSessionProcessParams parameters = new StopSessionProcessParams { ParameterSetName = ParameterSetName, ServerName = ServerName };
            if (ParameterSetName == ObrotroParameterSets.Object)
            {
                parameters.InputObject = InputObject.Where(process => ShouldProcess(Target(process.ProcessId, process.ServerName))).ToArray();
                if (parameters.InputObject.Length == 0)
                {
                    return;
                }
            }
            else
            {
                // ShouldProcess is asked once per id. With -WhatIf or a declined prompt the id is
                // dropped, and an empty result skips the service.
                parameters.ProcessId = ProcessId.Where(id => ShouldProcess(Target(id, ServerName))).ToArray();
                if (parameters.ProcessId.Length == 0)
                {
                    return;
                }
            }
            TaskResults results = GetService<ISessionTasks>().StopSessionProcess(parameters);
            CheckImaError(results.ErrorItems);
        }

        private static string Target(int processId, string serverName)
        {
            // The current culture formats the id; for id 1234 on SERVER1 the target reads "1234
            // (SERVER1)".
            return string.Format(CultureInfo.CurrentCulture, "{0} ({1})", processId, serverName);
        }
    }
}
