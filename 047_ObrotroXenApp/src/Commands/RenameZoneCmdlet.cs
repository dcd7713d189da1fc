/*
 * Renames a zone by looking up the hosts now in it and moving all of them to the new name in a
 * single SetServerZone call. ShouldProcess is asked before any service call, so a declined or
 * WhatIf run never touches the farm. The new name is written out only when PassThru is set and the
 * move reports no error.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Renames a zone: a zone is the zone name its servers carry, so every server of the zone is
    /// moved to the new name. The old zone is left empty on purpose, so the empty-zone check is
    /// not made.
    /// </summary>
    [Cmdlet(VerbsCommon.Rename, ObrotroNouns.Zone, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(string))]
    [Example("C:\\PS>{0} Zone-B Zone-West", 1)]
    [RelatedLink(typeof(GetZoneCmdlet))]
    [RelatedLink(typeof(SetServerZoneCmdlet))]
    public class RenameZoneCmdlet : ObrotroCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        public string ZoneName { get; set; }

        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string NewName { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            WriteVerbose(LocalizedStrings.ProcessingZoneName(ZoneName));
            if (!ShouldProcess(ZoneName))
            {
                return;
            }

            IZoneTasks conn = GetService<IZoneTasks>();
            GetZoneHostResults hosts = conn.GetZoneHosts(new GetZoneParams { ParameterSetName = ParameterSetName, ZoneName = ZoneName });
            // A failed lookup or a zone with zero hosts leaves nothing to move, so the cmdlet
            // returns without calling SetServerZone or writing output.
            if (!CheckImaError(hosts.ErrorItems) || hosts.Hosts.Length == 0)
            {
                return;
            }

            WriteVerbose(LocalizedStrings.RenamingTo(NewName));
            // The whole host list goes in one request rather than one call per server.
            SetServerZoneParams parameters = new SetServerZoneParams
            {
                ParameterSetName = ParameterSetName,
                Servers = hosts.Hosts,
                ZoneName = NewName,
                Force = true,
            };
            TaskResults results = conn.SetServerZone(parameters);
            // A move that reports errors writes nothing, even with PassThru set.
            if (CheckImaError(results.ErrorItems) && PassThru)
            {
                WriteObject(NewName);
            }
        }
    }
}
