/*
 * Looks up hosted applications by profile file path and writes them to the pipeline. Bound
 * ProfileLocation values are stored straight into one shared request object, which each record
 * then sends to the streaming tasks service before its error items and applications are handled.
 */
using System;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Returns an object that describes an existing profile.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "XAProfileApplication")]
    [Example("C:\\PS>{0} test.profile")]
    [RelatedLink(typeof(GetAppCmdlet))]
    public class GetProfileCmdlet : ObrotroCmdletBase
    {
        #region Fields and Properties

        /// <summary>
        /// Input object
        /// </summary>
        GetProfileAppParams Input = new GetProfileAppParams();

        /// <summary>
        /// The full path to the hosted application's profile file.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.ProfileLocation, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public String[] ProfileLocation
        {
            get
            {
                return Input.ProfileLocation;
            }

            set
            {
                // Binding writes into Input rather than a backing field, so the request sent in
                // ProcessRecordInternal already holds the locations.
                Input.ProfileLocation = value;
            }
        }
        #endregion

        /// <summary>
        /// cmdlet processing
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            IStreamingTasks tasks = GetService<IStreamingTasks>();
            // The service receives the parameter set name alongside the locations in the same
            // request.
            Input.ParameterSetName = this.ParameterSetName;
            GetProfileAppResults res = tasks.GetProfileApp(Input);

            // Error items are handled before any applications are written.
            CheckImaError(res.ErrorItems);
            // Passing true enumerates the collection, so each application reaches the pipeline as
            // its own object.
            WriteObject(res.Apps, true);
        }
    }
}
