using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using PM = System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Retrieves information about the farm tests on a farm.</para>
    /// <para type="description">This cmdlet retrieves information about the farm tests on a farm.</para>
    /// </summary>
    /// 
    [PM.Cmdlet(PM.VerbsCommon.Get, "XAHmrTest", DefaultParameterSetName = "ByName")]
    [Example("C:\\PS>{0}", 1)]
    public class GetHmrTestCmdlet : GetHmrTestCmdletBase
    {
        #region Parameters

        /// <summary>
        /// Filter on test name.
        /// </summary>
        /// 
        /// <para type="description">The name of the test to retrieve. Wildcards are supported.</para>
        [PM.Alias("Name")]
        [AcceptWildcard]
        [PM.Parameter(Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public string[] TestName { get { return Input.Name; } set { Input.Name = value; } }

        /// <summary>
        /// The server to which the test belongs.
        /// </summary>
        /// 
        /// <para type="description">The name of the server to which the test belongs. This parameter is only intended for use by administrators operating in a Limited Administration environment. Most administrators do not need to use this parameter.</para>
        [PM.Parameter(ValueFromPipelineByPropertyName = true)]
        public string ServerName { get { return Input.ServerName; } set { Input.ServerName = value; } }

        #endregion

        #region Cmdlet Code

        /// <summary>
        /// This method gets called once for each cmdlet in the pipeline when the pipeline starts executing.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // EnumHmrTests reads Input, which TestName and ServerName fill directly. Passing true
            // writes each test to the pipeline separately.
            WriteObject(EnumHmrTests(), true);
        }
        #endregion
    }
}
