using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the zones of the farm with their data collectors, all of them or those whose names
    /// match the patterns given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.Zone, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAZone))]
    [Example("C:\\PS>{0}", 1)]
    [RelatedLink(typeof(GetServerCmdlet))]
    public class GetZoneCmdlet : ObrotroCmdletBase
    {
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] ZoneName { get; set; }

        protected override void ProcessRecordInternal()
        {
            WriteObject(EnumZones(this).Where(zone => FilterStrings(ZoneName, zone.ZoneName)), true);
        }

        private IEnumerable<XAZone> EnumZones(IErrorHandler handler)
        {
            GetZoneResults results = GetService<IZoneTasks>().GetZone(new GetZoneParams { ParameterSetName = ParameterSetName });
            handler.CheckImaError(results.ErrorItems);
            return results.Zones;
        }

        /// <summary>
        /// All the zones of the farm, for callers outside the pipeline such as the provider.
        /// </summary>
        internal static IEnumerable<XAZone> EnumZonesInternal(IErrorHandler handler)
        {
            return new GetZoneCmdlet().EnumZones(handler);
        }
    }
}
