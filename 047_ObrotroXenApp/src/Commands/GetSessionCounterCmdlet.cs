/*
 * Reads session counters. ServerName, SessionId or InputObject write straight into one
 * GetSessionCounterParams, and ProcessRecordInternal sends it, together with the bound parameter
 * set name, to ISessionTasks.GetSessionCounter. Any error items are reported, and the returned
 * counters are written one by one whether or not errors occurred.
 */
using System;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;
using Obrotro.Commands.HelpGenerator.Attributes;


namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para>Retrieves session logon counters.</para>
    /// </summary>
    [Cmdlet("Get", "XASessionCounter", DefaultParameterSetName="ByName")]
    [RelatedLink(typeof(GetServerCounterCmdlet))]
    [Example("C:\\PS>{0} -ServerName SERVER1 -SessionId 3", 1)]
    [RelatedLink(typeof(GetSessionCmdlet))]
    public class GetSessionCounterCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// <para>Server name.</para>
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByName", Position = 0, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ServerName
        { get { return this.Input.ServerName; } set { this.Input.ServerName = value; } }
        /// <summary>
        /// <para>Session identifier(s).</para>
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByName", Position = 1, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public Int32 SessionId
        { get { return this.Input.SessionId; } set { this.Input.SessionId = value; } }
        /// <summary>
        /// <para>XASession object</para>
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipeline = true)]
        [ValidateNotNull]
        public XASession[] InputObject
        { get { return this.Input.InputObject; } set { this.Input.InputObject = value; } }

        /// <summary>
        /// Every parameter property reads and writes this object, so it is the request itself; it
        /// is created once per cmdlet instance.
        /// </summary>
        private GetSessionCounterParams Input = new GetSessionCounterParams();

        protected override void ProcessRecordInternal()
        {
            ISessionTasks conn = this.GetService<ISessionTasks>();
            // The request carries every field, so the parameter set name is what tells the service
            // whether to use ServerName and SessionId or the session objects.
            this.Input.ParameterSetName = this.ParameterSetName;
            GetSessionCounterResults results = conn.GetSessionCounter(Input);
            CheckImaError(results.ErrorItems);
            WriteObject(results.Counters, true);
        }
    }
}
