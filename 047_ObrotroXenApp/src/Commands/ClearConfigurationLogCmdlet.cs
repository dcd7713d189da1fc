/*
 * Clears the server's configuration log after ShouldProcess confirmation. It converts the optional
 * PSCredential into the service's credential form inside ConfigurationLogTaskParams. It then
 * resolves IConfigLogTasks, calls ClearConfigurationLog and hands the result's error items to
 * CheckImaError. Nothing is written to the pipeline.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Management.Automation;
    using Obrotro.XenApp.Service;
    using Obrotro.XenApp.Core;

    /// <summary>
    /// The clear-XAConfigurationLog cmdlet is used to clear all entries in the server's configuration log.
    /// </summary>
    [Cmdlet(VerbsCommon.Clear, "XAConfigurationLog", SupportsShouldProcess = true, DefaultParameterSetName = ObrotroParameterSets.Object)]
    [XAOutputType(null)]
    public class ClearConfigurationLogCmdlet : ObrotroCmdletBase
    {
        [Parameter(ParameterSetName = ObrotroParameterSets.Object)]
        [Credential()]
        public PSCredential Credential { get; set; }

        protected override void ProcessRecordInternal()
        {
            // Under -WhatIf or a declined confirmation the method returns before any service is
            // resolved, so the log stays untouched.
            if (!ShouldProcess(LocalizedStrings.ConfigurationLog))
            {
                return;
            }

            var parameters = new ConfigurationLogTaskParams
            {
                Credential = DataConverter.ToObrotroCredential(this.Credential),
            };
            var tasks = GetService<IConfigLogTasks>();
            TaskResults results = tasks.ClearConfigurationLog(parameters); 
            // Errors come back inside TaskResults rather than as exceptions, so they are passed to
            // CheckImaError here.
            this.CheckImaError(results.ErrorItems);
        }
    }
}
