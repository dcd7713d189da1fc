/*
 * Reads the farm's configuration logging settings by sending an empty query to the configuration
 * log service.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the configuration logging settings of the farm.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.ConfigurationLog)]
    [XAOutputType(typeof(XAConfigurationLog))]
    [Example("C:\\PS>{0}", 1)]
    [RelatedLink(typeof(SetConfigurationLogCmdlet))]
    [RelatedLink(typeof(TestConfigurationLogCmdlet))]
    [RelatedLink(typeof(ClearConfigurationLogCmdlet))]
    public class GetConfigurationLogCmdlet : ObrotroCmdletBase
    {
        protected override void ProcessRecordInternal()
        {
            GetConfigurationLogResults results = GetService<IConfigLogTasks>().GetConfigurationLog(new GetConfigurationLogParams());
            // Nothing is written when CheckImaError returns false or no setting came back.
            // Otherwise the single setting object is written.
            if (CheckImaError(results.ErrorItems) && results.Setting != null)
            {
                WriteObject(results.Setting);
            }
        }
    }
}
