using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.Diagnostics;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Gets the configuration settings for the farm.
    /// </para>
    ///
    /// <para type="description">
    /// This cmdlet gets the configuration settings for the farm.
    /// </para>
    ///
    /// <para type="link">Set-XAFarmConfiguration</para>
    /// <para type="link">Get-XAFarm</para>
    /// </summary>
    ///
    [Example("C:\\PS>{0}", Remarks = "Gets the configuration settings for the farm.")]
    [Cmdlet(VerbsCommon.Get, "XAFarmConfiguration")]
    [RelatedLink(typeof(SetFarmConfigurationCmdlet))]
    [RelatedLink(typeof(GetFarmCmdlet))]
    public class GetFarmConfigurationCmdlet : ObrotroCmdletBase
    {
        protected override void ProcessRecordInternal()
        {
            IFarmTasks conn = this.GetService<IFarmTasks>();
            GetFarmConfigurationResults results = conn.GetFarmConfiguration(new FarmConfigurationTaskParams());
            // The farm object is written only when the error check returns true. Otherwise nothing
            // reaches the pipeline.
            if (this.CheckImaError(results.ErrorItems))
            {
                this.WriteObject(results.Farm, true);
            }
        }

        /// <summary>
        /// Internal method that gets the farm configuration settings for the SetFarmConfiguration
        /// cmdlet.
        /// </summary>
        /// <param name="conn">
        /// A connection to the farm.
        /// </param>
        /// <param name="handler"></param>
        /// <returns>
        /// The farm configuration settings for the farm.
        /// </returns>
        internal static XAFarmConfiguration GetFarmConfiguration(IFarmTasks conn, IErrorHandler handler)
        {
            // The same request as ProcessRecordInternal, but errors go to the caller's handler.
            // The check's boolean result is not consulted, so Farm is returned as the service gave
            // it.
            GetFarmConfigurationResults configResults = conn.GetFarmConfiguration(new FarmConfigurationTaskParams());
            handler.CheckImaError(configResults.ErrorItems);
            return configResults.Farm;
        }
    }
}
