/*
 * Gets the client modules of sessions, chosen by server name and session id or passed in as
 * session objects. Each parameter writes into one GetClientModuleParams. ProcessRecordInternal
 * tags it with the bound parameter set, asks the session service for the modules and writes each
 * module to the pipeline.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the client modules of a session, chosen by server and session id or as the session
    /// objects given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.ClientModule, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAClientModule))]
    [Example("C:\\PS>{0} -ServerName SERVER1 -SessionId 2", 1)]
    [RelatedLink(typeof(GetSessionCmdlet))]
    public class GetClientModuleCmdlet : ObrotroCmdletBase
    {
        private GetClientModuleParams input = new GetClientModuleParams();

        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ServerName
        {
            get { return input.ServerName; }
            set { input.ServerName = value; }
        }

        /// <summary>
        /// This mandatory int has no range check, so any value the binder accepts, including zero
        /// or a negative number, goes to the service as given.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public int SessionId
        {
            get { return input.SessionId; }
            set { input.SessionId = value; }
        }

        /// <summary>
        /// Sessions piped in are stored in the query's InputObject. The Name-set fields keep
        /// whatever values they already held.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XASession[] InputObject
        {
            get { return input.InputObject; }
            set { input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            // The bound set name is copied in before each call, because the same params object is
            // reused across records.
            input.ParameterSetName = ParameterSetName;
            GetClientModuleResults results = GetService<ISessionTasks>().GetClientModule(input);
            CheckImaError(results.ErrorItems);
            WriteObject(results.Modules, true);
        }
    }
}
