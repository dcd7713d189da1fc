/*
 * Changes counters, such as the bandwidth cap, of sessions chosen by server name and session id or
 * by piped XASession objects. CheckShouldProcess confirms the targets first and narrows
 * InputObject to the confirmed sessions. The shared SetSessionCounterParams, filled through the
 * property setters, is then sent to ISessionTasks.SetSessionCounter. With PassThru, the same
 * targets are read back through GetSessionCounter and written out, provided neither call reported
 * an error.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;
using Obrotro.Commands.HelpGenerator.Attributes;
using System.Globalization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para>Change session counter(s).</para>
    /// </summary>
    [Cmdlet("Set", "XASessionCounter", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} -ServerName SERVER1 -SessionId 3 -BandwidthCap 10", 1)]
    [RelatedLink(typeof(GetSessionCmdlet))]
    public class SetSessionCounterCmdlet : ObrotroCmdletBase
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
        /// <para>Maximum bandwidth (in bits/second) allowed for the user session. Value 0 means unlimited.</para>
        /// </summary>
        [Parameter]
        public Int64 BandwidthCap
        { get { return this.Input.BandwidthCap; } set { this.Input.BandwidthCap = value; } }
        /// <summary>
        /// <para>XASession object</para>
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipeline = true)]
        [ValidateNotNull]
        public XASession[] InputObject
        { get { return this.Input.InputObject; } set { this.Input.InputObject = value; } }
        [Parameter]
        public SwitchParameter PassThru
        { get; set; }

        /// <summary>
        /// Every parameter except PassThru reads and writes this object, so it is the request sent
        /// to the service.
        /// </summary>
        private SetSessionCounterParams Input = new SetSessionCounterParams();

        protected override void ProcessRecordInternal()
        {
            if (!CheckShouldProcess())
            {
                return;
            }
            ISessionTasks conn = this.GetService<ISessionTasks>();
            // Set on each record, since the service decides from it which fields to use.
            this.Input.ParameterSetName = this.ParameterSetName;
            TaskResults results = conn.SetSessionCounter(Input);
            if (! this.CheckImaError(results.ErrorItems))
            {
                return;
            }
            if ((bool)this.PassThru)
            {
                // The read-back request is built from the current parameter values. In the
                // ByObject set it therefore carries only the sessions confirmed by
                // CheckShouldProcess.
                GetSessionCounterParams input = new GetSessionCounterParams();
                input.ParameterSetName = this.ParameterSetName;
                input.InputObject = this.InputObject;
                input.ServerName = this.ServerName;
                input.SessionId = this.SessionId;
                GetSessionCounterResults getresults = conn.GetSessionCounter(input);
                if (CheckImaError(getresults.ErrorItems))
                {
                    WriteObject(getresults.Counters, true);
                }
            }
        }

        private bool CheckShouldProcess()
        {
            // Each session is confirmed by its id text, and declined sessions are removed from
            // InputObject; the record is skipped when none remain. For example, piping sessions 3
            // and 5 and declining 5 leaves only session 3 in the request.
            if (this.ParameterSetName == "ByObject")
            {
                List<XASession> sessions = new List<XASession>();
                foreach (XASession session in this.InputObject)
                {
                    if (this.ShouldProcess(session.SessionId.Value.ToString(CultureInfo.CurrentUICulture)))
                    {
                        sessions.Add(session);
                    }
                }
                this.InputObject = sessions.ToArray();
                return (this.InputObject.Length > 0);
            }
            else if (this.ParameterSetName == "ByName")
            {
                // By name there is a single target, confirmed by its session id alone.
                return this.ShouldProcess(this.SessionId.ToString(CultureInfo.CurrentUICulture));
            }
            // Any other parameter set name processes nothing.
            return false;
        }
    }
}
