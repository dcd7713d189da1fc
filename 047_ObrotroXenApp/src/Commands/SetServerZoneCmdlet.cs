/*
 * Changes the zone, the election preference, or both, for servers chosen by name (wildcards
 * allowed) or passed as objects. BeginProcessingInternal runs once before any record and requires
 * at least one of the two settings. Each record then collects the servers confirmed by
 * ShouldProcess and sends both settings, either of which may be null, to the zone service in one
 * call. With PassThru and no reported errors, the changed servers are read back through the server
 * service and written.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Moves servers into a zone, sets their data collector election preference, or both.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, ObrotroNouns.ServerZone, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAServer))]
    [Example("C:\\PS>{0} Server1 -ZoneName Zone-B", 1)]
    [RelatedLink(typeof(GetZoneCmdlet))]
    [RelatedLink(typeof(RenameZoneCmdlet))]
    public class SetServerZoneCmdlet : GetServerCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] ServerName { get => InputParams.Name; set => InputParams.Name = value; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject { get => InputParams.InputServer; set => InputParams.InputServer = value; }

        [Parameter(Position = 1)]
        [ValidateNotNullOrEmpty]
        public string ZoneName { get; set; }

        [Parameter]
        public ZoneElectionPreference? ElectionPreference { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        protected override void BeginProcessingInternal()
        {
            // Example: -ElectionPreference alone passes, -ZoneName alone passes, and giving
            // neither is refused.
            if (ZoneName == null && !ElectionPreference.HasValue)
            {
                ThrowArgumentError(LocalizedStrings.TargetZoneOrElectionPreferenceMustBeSpecified, "TargetZoneOrElectionPreferenceMustBeSpecified", null);
            }
        }

        protected override void ProcessRecordInternal()
        {
            SetServerZoneParams parameters = new SetServerZoneParams
            {
                ParameterSetName = ParameterSetName,
                ZoneName = ZoneName,
                ElectionPreference = ElectionPreference,
            };
            // EnumShouldProcessServers applies ShouldProcess, so with -WhatIf or declined prompts
            // this list can be empty.
            parameters.Servers = EnumShouldProcessServers().Select(server => server.ServerName).ToArray();
            if (parameters.Servers.Length == 0)
            {
                return;
            }

            TaskResults results = GetService<IZoneTasks>().SetServerZone(parameters);
            // PassthruItems are handed to GetServersByName, which reads the changed servers back
            // through the server service rather than the zone service.
            if (CheckImaError(results.ErrorItems) && PassThru)
            {
                WriteObject(GetServersByName(results.PassthruItems, true, GetService<IServerTasks>(), this), true);
            }
        }
    }
}
