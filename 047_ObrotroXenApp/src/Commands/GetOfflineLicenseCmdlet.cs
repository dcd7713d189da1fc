/*
 * Acquires offline licenses for the users in UserName by tagging GetOfflineLicenseParams with the
 * bound parameter set and passing it to the IStreamingTasks service. CheckImaError receives the
 * result's error items before the licenses are written out.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Gets an offline license.</para>
    /// <para type="description">The Get-XAOfflineLicense cmdlet acquires an offline license using the IMA protocol. 
    ///  </para>
    /// <example>
    ///    <code>C:\PS>Get-XAOfflineLicense</code>
    /// </example>
    /// </summary>
    [RelatedLink(typeof(GetStreamingSessionCmdlet))]
    [Cmdlet(VerbsCommon.Get, "XAOfflineLicense", DefaultParameterSetName="ByStreaming")]
    [Example(@"C:\PS>{0}", 1)]
    public class GetOfflineLicenseCmdlet : ObrotroCmdletBase
    {
        #region API Parameters

        private GetOfflineLicenseParams InputParams = new GetOfflineLicenseParams();
        /// <summary>
        /// UserName is optional, accepts wildcards and is stored straight into InputParams; it
        /// binds by position or from a UserName property on piped objects.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByStreaming")]
        [AcceptWildcard]
        public string[] UserName { get => InputParams.UserName; set => InputParams.UserName = value; }

        #endregion

        #region Cmdlet Overrides

        protected override void ProcessRecordInternal()
        {
            IStreamingTasks StreamingTasks = GetService<IStreamingTasks>();
            InputParams.ParameterSetName = ParameterSetName;
            GetOfflineLicenseResults returnValue = StreamingTasks.GetOfflineLicense(InputParams);
            CheckImaError(returnValue.ErrorItems);
            // The true argument enumerates Licenses, so each license reaches the pipeline as a
            // separate object.
            WriteObject(returnValue.Licenses, true);
        }

        #endregion
    }
}
