/*
 * Lists load evaluators by name, by server, by application or as given objects. The parameters
 * write into the base class's Input query. ProcessRecordInternal hands that query to the base's
 * two-argument EnumLoadEvaluators, which stamps the set name, queries the load evaluator service,
 * reports errors through this cmdlet and returns the evaluators to write.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets load evaluators by name (all of them by default), or those attached to a server or an
    /// application.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.LoadEvaluator, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XALoadEvaluator))]
    [Example("C:\\PS>{0}", 1)]
    [RelatedLink(typeof(CopyLoadEvaluatorCmdlet))]
    [RelatedLink(typeof(RenameLoadEvaluatorCmdlet))]
    [RelatedLink(typeof(RemoveLoadEvaluatorCmdlet))]
    public class GetLoadEvaluatorCmdlet : GetLoadEvaluatorCmdletBase
    {
        /// <summary>
        /// This parameter is optional, so a bare call binds the Name set with Name left null in the
        /// query.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] LoadEvaluatorName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        /// <summary>
        /// ServerName takes several servers, while BrowserName below takes a single application.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ServerName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] ServerName
        {
            get { return Input.ServerName; }
            set { Input.ServerName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ApplicationName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string BrowserName
        {
            get { return Input.BrowserName; }
            set { Input.BrowserName = value; }
        }

        /// <summary>
        /// InputObject is bound only by name, not from the pipeline.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XALoadEvaluator[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            // The two-argument overload always queries the service. The protected overload, by
            // contrast, answers the ByObject set and exact names locally, so here every set,
            // including objects and exact names, goes to the farm.
            WriteObject(EnumLoadEvaluators(this, ParameterSetName), true);
        }
    }
}
