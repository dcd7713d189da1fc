using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Gets all of the virtual IP address ranges from the farm.
    /// </para>
    ///
    /// <para type="description">
    /// This cmdlet gets all of the virtual IP address ranges from the farm.
    /// Virtual IP addresses appear as IP addresses for servers in data sent
    /// between a client and a server farm. Address ranges include a lower and
    /// upper address to specify the boundaries of the virtual IP address. An
    /// IP address mapping defines virtual IP address ranges.
    /// </para>
    ///
    /// <para type="link">Add-XAVirtualIPRange</para>
    /// <para type="link">Remove-XAVirtualIPRange</para>
    /// </summary>
    ///
    [Example("C:\\PS>{0}", Remarks = "Gets all of the virtual IP address ranges.")]
    [Cmdlet(VerbsCommon.Get, "XAVirtualIPRange")]
    [RelatedLink(typeof(NewVirtualIPRangeCmdlet))]
    [RelatedLink(typeof(RemoveVirtualIPRangeCmdlet))]
    public class GetVirtualIPRangeCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// Fetches every range in the farm and keeps those whose IPRange matches one of the given
        /// strings. This is an iterator, so nothing is fetched until the result is enumerated. A
        /// null ranges argument fails at that point, not at the call. ErrorItems is not checked
        /// here.
        /// </summary>
        internal static IEnumerable<XAVirtualIPRange> GetVipRangeByName(string[] ranges, IFarmTasks conn)
        {
            GetVirtualIPRangeResults result = conn.GetVirtualIPRange(new GetFarmParams());
            foreach (XAVirtualIPRange vipRange in result.VirtualIPRanges)
            {
                // Contains on a string array uses default string equality, which is exact and
                // case-sensitive. Duplicate entries in ranges do not produce duplicate results.
                if (ranges.Contains(vipRange.IPRange))
                {
                    yield return vipRange;
                }
            }
        }

        protected override void ProcessRecordInternal()
        {
            IFarmTasks conn = GetService<IFarmTasks>();
            GetVirtualIPRangeResults results = conn.GetVirtualIPRange(new GetFarmParams());
            // Ranges are written only when the error check returns true. Each range is emitted as
            // a separate pipeline object.
            if (CheckImaError(results.ErrorItems))
            {
                WriteObject(results.VirtualIPRanges, true);
            }
        }
    }
}
