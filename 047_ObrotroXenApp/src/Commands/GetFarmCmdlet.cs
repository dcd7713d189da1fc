/*
 * Gets the farm record from the farm service and writes it only when CheckImaError returns true
 * and a farm came back.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the farm: its name, server version, the caller's administrator type and the number of
    /// sessions.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.Farm)]
    [XAOutputType(typeof(XAFarm))]
    [Example("C:\\PS>{0}", 1)]
    [RelatedLink(typeof(GetFarmConfigurationCmdlet))]
    public class GetFarmCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// Because the field is readonly, the switch always writes into this same params object.
        /// </summary>
        private readonly GetFarmParams input = new GetFarmParams();

        [Parameter]
        public SwitchParameter LocalhostOnly
        {
            get { return input.LocalhostOnly; }
            // One chained assignment sets the base class's ForceLocal and the query's
            // LocalhostOnly to the switch value, which keeps the two in step.
            set { input.LocalhostOnly = ForceLocal = value; }
        }

        protected override void ProcessRecordInternal()
        {
            GetFarmResults results = GetService<IFarmTasks>().GetFarm(input);
            if (CheckImaError(results.ErrorItems) && results.Farm != null)
            {
                WriteObject(results.Farm);
            }
        }
    }
}
