/*
 * Exposes two PowerShell cmdlets that attach a load evaluator to a set of servers. Each cmdlet
 * binds server names or server objects into the inherited InputParams, and binds PassThru into
 * shared state. The shared ProcessRecordInternal gets the servers from the base class and sends
 * one attach request naming all of them. It then hands the error items to CheckImaError and, if
 * asked, writes back the servers the service listed as passed through.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    public abstract class AttachServerLoadEvaluatorCmdletBase : GetServerCmdletBase
    {
        internal string InputLEName { get; set; }
        internal bool InputPassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            // The servers are materialized once so the same set feeds both the request's target
            // names and the PassThru filter; an empty set returns before any service call.
            XAServer[] nodes = EnumShouldProcessServers().ToArray();
            if (nodes.Length == 0)
            {
                return;
            }

            // A single request covers every server, with IsTargetApp false so the targets are
            // servers and not apps.
            var inputParams = new AttachLoadEvaluatorParams();
            inputParams.Name = InputLEName;
            inputParams.TargetNames = nodes.Select(s => s.ServerName).ToArray();
            inputParams.IsTargetApp = false;

            TaskResults results = GetService<ILoadEvaluatorTasks>().AttachLoadEvaluator(inputParams);
            // The error items are handed to CheckImaError before any server is written out.
            CheckImaError(results.ErrorItems);

            if (InputPassThru)
            {
                foreach (XAServer node in nodes)
                {
                    // Servers are emitted in input order, but only if named in PassthruItems; for
                    // example, inputs A, B, C with passthru items {C, A} write A and then C.
                    if (results.PassthruItems.Contains(node.ServerName))
                    {
                        WriteObject(node);
                    }
                }
            }
        }
    }

    /// <summary>
    /// This cmdlet has no evaluator-name parameter, so InputLEName stays unset and the request's
    /// Name is null.
    /// </summary>
    [Cmdlet("Reset", "XAServerLoadEvaluator", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [Obrotro.Commands.HelpGenerator.Attributes.XAOutputType(typeof(XAServer))]
    public class ResetServerLoadEvaluatorCmdlet : AttachServerLoadEvaluatorCmdletBase
    {
        /// <summary>
        /// ServerName and InputObject both write into the base InputParams, and their separate
        /// parameter sets keep them exclusive.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] ServerName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject
        {
            get { return InputParams.InputServer; }
            set { InputParams.InputServer = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
    }

    [Cmdlet("Set", "XAServerLoadEvaluator", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    [Obrotro.Commands.HelpGenerator.Attributes.XAOutputType(typeof(XAServer))]
    public class SetServerLoadEvaluatorCmdlet : AttachServerLoadEvaluatorCmdletBase
    {
        /// <summary>
        /// At position 0, the evaluator name comes first and the server names second, as in
        /// Set-XAServerLoadEvaluator LE1 SRV1.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string LoadEvaluatorName
        {
            get { return InputLEName; }
            set { InputLEName = value; }
        }

        [Parameter(Mandatory = true, Position = 1, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] ServerName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject
        {
            get { return InputParams.InputServer; }
            set { InputParams.InputServer = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
    }
}
