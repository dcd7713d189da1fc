using System.Linq;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using PM = System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Remove an existing farm test.</para>
    /// <para type="description">This cmdlet removes one or more farm tests from a farm.</para>
    /// </summary>
    /// <remarks>
    /// <para>For administrators with farm administrator privileges, this cmdlet will not take effect until the XenApp Server on which the Obrotro Delivery Services Console is running is restarted.</para>
    /// </remarks>
    ///
    [PM.Cmdlet(PM.VerbsCommon.Remove, "XAHmrTest", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [RelatedLink(typeof(GetHmrTestCmdlet))]
    [Example("C:\\PS>{0} Test", 1)]
    public class RemoveHmrTestCmdlet : GetHmrTestCmdletBase
    {
        #region Parameters

        /// <summary>
        /// <para type="description">The name of a test. You can specify more than one name, using a wildcard.</para>
        /// </summary>
        [PM.Alias("Name")]
        [AcceptWildcard]
        [PM.Parameter(Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true, Mandatory = true)]
        public string[] TestName { get { return Input.Name; } set { Input.Name = value; } }

        /// <summary>
        /// The server to which the test belongs.
        /// </summary>
        /// 
        /// <para type="description">The name of the server to which the test belongs. This parameter is only intended for use by administrators operating in a Limited Administration environment. Most administrators do not need to use this parameter.</para>
        [PM.Parameter(ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public string ServerName { get { return Input.ServerName; } set { Input.ServerName = value; } }

        /// <summary>
        /// <para type="description">One or more test objects to remove. You can get one or more objects using
        /// the <see cref="GetHmrTestCmdlet">Get-XAHmrTest</see> cmdlet.</para>
        /// </summary>
        [PM.Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipeline = true)]
        [PM.ValidateNotNull]
        public XAHmrTest[] InputObject { get { return Input.InputTest; } set { Input.InputTest = value; } }

        /// <summary>
        /// <para type="description">If specified, this cmdlet passes the test object to the pipeline.</para>
        /// </summary>
        [PM.Parameter]
        public PM.SwitchParameter PassThru { get; set; }

        #endregion

        #region Cmdlet code

        /// <summary>
        /// This method gets called once for each cmdlet in the pipeline when the pipeline starts executing.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            var service = GetService<IFarmTasks>();
            // ToArray collects every confirmation before anything is removed, so a declined test
            // is never part of the request.
            var tests = EnumShouldProcessTests().ToArray();
            // When no test was confirmed, the removal is skipped and nothing is written.
            if (tests.Length == 0)
            {
                return;
            }

            // Only test names are sent. ServerName can be bound only in the ByName set, so it is
            // unset whenever the tests arrive as objects.
            var arguments = new HmrTestTaskParams { Names = tests.Select(le => le.TestName).ToArray(), ServerName=Input.ServerName};
            var result = service.RemoveHmrTest(arguments);

            // Errors are reported before passthru output, and the loop below still runs for the
            // tests that succeeded.
            CheckImaError(result.ErrorItems);

            if (PassThru)
            {
                // PassthruItems is matched by test name. Only tests that the service reports as
                // removed are written, in the order they were confirmed.
                foreach(var test in tests)
                {
                    if (result.PassthruItems.Contains(test.TestName))
                    {
                        WriteObject(test);
                    }
                }
            }
        }
        #endregion
    }
}
