using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using PM = System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Renames a farm test.</para>
    /// <para type="description">This cmdlet renames a farm test.</para>
    /// </summary>
    /// <remarks>
    /// <para>For administrators with farm administrator privileges, this cmdlet will not take effect until the XenApp Server on which the Obrotro Delivery Services Console is running is restarted.</para>
    /// </remarks>
    ///
    [PM.Cmdlet(PM.VerbsCommon.Rename, "XAHmrTest", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} Test –NewName Test1", 1)]
    [RelatedLink(typeof(GetHmrTestCmdlet))]
    [RelatedLink(typeof(RemoveHmrTestCmdlet))]
    public class RenameHmrTestCmdlet : SetHmrTestCmdletBase
    {
        #region Parameters

        /// <summary>
        /// The name of the test.
        /// </summary>
        ///
        /// <para type="description">The name of a test to rename.</para>
        [PM.Alias("Name")]
        [PM.Parameter(Position = 0, Mandatory = true, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [PM.ValidateNotNullOrEmpty]
        public string TestName { get { return (InputName == null ? null : InputName[0]); } set { InputName = new string[] { value }; } }

        /// <summary>
        /// The server to which the test belongs.
        /// </summary>
        /// 
        /// <para type="description">The name of the server to which the test belongs. This parameter is only intended for use by administrators operating in a Limited Administration environment. Most administrators do not need to use this parameter.</para>
        [PM.Parameter(ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public string ServerName { get { return InputServerName; } set { InputServerName = value; } }

        /// <summary>
        /// The test to rename.
        /// </summary>
        /// 
        /// <para type="description">A test to rename. You can get this object using the <see cref="GetHmrTestCmdlet">Get-XAHmrTest</see> cmdlet.</para>
        [PM.Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipeline = true)]
        [PM.ValidateNotNull]
        public XAHmrTest InputObject { get { return (InputHmrTest == null ? null : InputHmrTest[0]); } set { InputHmrTest = new XAHmrTest[] { value }; } }

        /// <summary>
        /// The new name of the test.
        /// </summary>
        /// 
        /// <para type="description">The new name of a test. Test names must begin with "&#95;&#95;CTX&#95;" or "MFA&#95;".</para>
        [PM.ValidateNotNullOrEmpty]
        [PM.Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        public string NewName { get { return HmrTest.TestName; } set { HmrTest.TestName = value; } }

        /// <summary>
        /// <para type="description">If specified, this cmdlet passes the test object to the pipeline.</para>
        /// </summary>
        [PM.Parameter]
        public new PM.SwitchParameter PassThru { get { return InputPassThru; } set { InputPassThru = value; } }

        #endregion
    }
}
