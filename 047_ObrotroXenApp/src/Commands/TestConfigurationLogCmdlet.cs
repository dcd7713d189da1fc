/*
 * After confirmation, the credential is converted and sent to the configuration log service, and
 * the outcome of checking its errors becomes the single value written.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Tests the connection to the configuration logging database with the farm's settings and
    /// the database account given, and writes whether it succeeded.
    /// </summary>
    [Cmdlet(VerbsDiagnostic.Test, ObrotroNouns.ConfigurationLog, SupportsShouldProcess = true)]
    [XAOutputType(typeof(bool))]
    [Example("C:\\PS>{0} -DatabaseUser (Get-Credential)", 1)]
    [RelatedLink(typeof(GetConfigurationLogCmdlet))]
    [RelatedLink(typeof(SetConfigurationLogCmdlet))]
    public class TestConfigurationLogCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// Optional and positional, so the account can be given without naming the parameter.
        /// </summary>
        [Parameter(Position = 0)]
        [Credential]
        public PSCredential DatabaseUser { get; set; }

        protected override void ProcessRecordInternal()
        {
            // With WhatIf or a declined confirmation the service is never contacted.
            if (!ShouldProcess(LocalizedStrings.ConfigurationLog))
            {
                return;
            }
            var parameters = new ConfigurationLogTaskParams { Credential = DataConverter.ToObrotroCredential(DatabaseUser) };
            TaskResults results = GetService<IConfigLogTasks>().TestConfigurationLog(parameters);
            // CheckImaError reports any errors and returns false when there were some, so a failed
            // test writes false.
            WriteObject(CheckImaError(results.ErrorItems));
        }
    }
}
