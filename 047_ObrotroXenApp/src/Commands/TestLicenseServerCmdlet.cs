using System;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Tests whether a license server is reachable.
    /// </summary>
    [Cmdlet(VerbsDiagnostic.Test, "XALicenseServer", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} SERVER1")]
    [RelatedLink(typeof(GetServerConfigurationCmdlet))]
    [RelatedLink(typeof(GetFarmConfigurationCmdlet))]
    public class TestLicenseServerCmdlet : ObrotroCmdletBase
    {
        #region Fields and Properties

        //The default port number that ICA clients use or that the license server uses to listen for connections.
        const int LSDefaultPortNumber = 27000;
        
        /// <summary>
        /// The name of the license server
        /// </summary>
        [ValidateNotNull]
        [ValidateLength(0, 255)]
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = ObrotroParameterSets.Name)]
        public String LicenseServerName { get; set; }

        /// <summary>
        /// The port number on which the license server is listening (By default, the port number is 27000).
        /// </summary>
        [ValidateNotNull]
        [Alias("LicenseServerPortNumber")]
        [ValidateRange(0, 65505)]
        [ParameterDefaultValue(LSDefaultPortNumber)]
        [Parameter(Position = 1, ValueFromPipelineByPropertyName = true)]
        public Int32? PortNumber { get; set; }
        #endregion

        #region  Cmdlet Processing

        /// <summary>
        /// validation for input
        /// </summary>
        protected override void BeginProcessingInternal()
        {
            // PortNumber is nullable so an omitted value can be detected. It is filled with 27000
            // here, once, before any record is processed.
            if (!this.PortNumber.HasValue) this.PortNumber = LSDefaultPortNumber;
        }

        /// <summary>
        /// cmdlet processing
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // With -WhatIf, or a declined -Confirm, the test is skipped for this server and
            // nothing is written.
            if (!ShouldProcess(this.LicenseServerName))
                return;

            IFarmTasks tasks = GetService<IFarmTasks>();
            LicenseServerParams input = new LicenseServerParams();
            input.ServerName = LicenseServerName;
            // PortNumber is not null at this point when the parameter was omitted, because
            // BeginProcessingInternal put in the default.
            input.PortNumber = PortNumber;
            // The value written to the user is whatever CheckImaError returns for this result's
            // error items.
            TaskResults result = tasks.TestLicenseServer(input);

            // generate warning or error message for the PowerShell user
            WriteObject(CheckImaError(result.ErrorItems));
        }

        #endregion
    }

}
