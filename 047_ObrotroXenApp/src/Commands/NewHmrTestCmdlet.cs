using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using PM = System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Create a new farm test.</para>
    /// <para type="description">This cmdlet creates a new farm test.</para>
    /// </summary>
    /// <remarks>
    /// <para>For administrators with farm administrator privileges, this cmdlet will not take effect until the XenApp Server on which the Obrotro Delivery Services Console is running is restarted.</para>
    /// </remarks>
    ///
    [PM.Cmdlet(PM.VerbsCommon.New, "XAHmrTest", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} Test1 -Description 'Test' –FilePath 'test.exe'", 1)]
    [RelatedLink(typeof(SetHmrTestCmdlet))]
    [RelatedLink(typeof(GetHmrTestCmdlet))]
    public class NewHmrTestCmdlet : SetHmrTestCmdletBase
    {
        #region Parameters

        /// <summary>
        /// The test to add.
        /// </summary>
        ///
        /// <para type="description">A test to add. Test names must begin with "&#95;&#95;CTX&#95;" or "MFA&#95;". You can get one or more test objects by using the <see cref="GetHmrTestCmdlet">Get-XAHmrTest</see> cmdlet. </para>
        [PM.Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true), PM.ValidateNotNullOrEmpty]
        [PM.Alias("Name")]
        public new string TestName { get { return HmrTest.TestName; } set { HmrTest.TestName = value; } }

        /// <summary>
        /// The server to which the test belongs.
        /// </summary>
        /// 
        /// <para type="description">The name of the server to which the test belongs. This parameter is only intended for use by administrators operating in a Limited Administration environment. Most administrators do not need to use this parameter.</para>
        [PM.Parameter(ValueFromPipelineByPropertyName = true)]
        public new string ServerName { get { return HmrTest.ServerName; } set { HmrTest.ServerName = value; } }

        /// <summary>
        /// The description for the test.
        /// </summary>
        ///
        /// <para type="description">A description of the test.</para>
        [PM.Parameter]
        public string Description { get { return HmrTest.Description; } set { HmrTest.Description = value; } }

        /// <summary>
        /// The path of the script or executable file to execute.
        /// </summary>
        ///
        /// <para type="description">The full path of the script or executable file to execute. This file must be a valid type of file that is allowed to run on the XenApp server. UNC paths are not supported.</para>
        [PM.Parameter(Mandatory = true, ValueFromPipelineByPropertyName=true), PM.ValidateNotNull]
        public string FilePath { get { return HmrTest.FilePath; } set { HmrTest.FilePath = value; } }


        /// <summary>
        /// The command line arguments for the test command.
        /// </summary>
        ///
        /// <para type="description">The command-line arguments for the script or executable file.  Surround arguments with quotation marks.</para>
        [PM.Parameter(ValueFromPipelineByPropertyName=true)]
        public string Arguments { get { return HmrTest.Arguments; } set { HmrTest.Arguments = value; } }

        /// <summary>
        /// The execution frequency of the test.
        /// </summary>
        ///
        /// <para type="description">The number of seconds that a test-monitoring thread will wait before polling the test result. Minimum value is 600 seconds. The maximum value is 3600 seconds.</para>
        [PM.Parameter(ValueFromPipelineByPropertyName = true)]
        public int? Interval { get { return HmrTest.Interval; } set { HmrTest.Interval = value; } }

        /// <summary>
        /// The threshold for the number of test failures.
        /// </summary>
        ///
        /// <para type="description">The number of times the test must fail before a recovery action is performed. The minimum value is 3. set threshold value to 0 to ignore threshold. The maximum value is 10.</para>
        [PM.Parameter(ValueFromPipelineByPropertyName = true)]
        public int? Threshold { get { return HmrTest.Threshold; } set { HmrTest.Threshold = value; } }

        /// <summary>
        /// The timeout value for the test.
        /// </summary>
        ///
        /// <para type="description">The number of seconds after which if process doesn't exit, test will fail. Valid values are 0 to 3600 (seconds). Set to 0 if test runtime is unknown.</para>
        [PM.Parameter(ValueFromPipelineByPropertyName = true)]
        public int? Timeout { get { return HmrTest.Timeout; } set { HmrTest.Timeout = value; } }

        ///<summary>
        /// The action XenApp takes on a server if this test fails.
        /// </summary>
        ///
        /// <para type="description">The recovery action to take when the test exits with a result that is not 0 and also exceeds the failure threshold.</para>
        [PM.Parameter(ValueFromPipelineByPropertyName = true)]
        public RecoveryAction? RecoveryAction { get { return HmrTest.RecoveryAction; } set { HmrTest.RecoveryAction = value; } }

        #endregion

        #region Cmdlet Code

        /// <summary>Gets a value indicating if this is adding a new test.</summary>
        protected override bool IsAddCmdlet
        {
            // This flag marks the call as creating a test rather than changing an existing one in
            // the shared base logic.
            get
            {
                // Always true. Unlike the Set and Rename cmdlets, TestName and ServerName here
                // write straight into HmrTest and not into the InputName or InputServerName lookup
                // fields. This cmdlet also has no ByObject set, so there is never an existing test
                // object to change.
                return true;
            }
        }

        #endregion
    }
}
