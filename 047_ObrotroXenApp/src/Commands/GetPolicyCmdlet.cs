/*
 * Gets load-balancing policies by name, with wildcards allowed, or from objects supplied by name
 * binding. Both parameters write into the base class's Input. ProcessRecordInternal passes the
 * bound set name, with this cmdlet as error handler, to the base's EnumPolicies and writes each
 * policy it returns.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets load-balancing policies by name (all of them by default) or as the objects given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.Policy, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAPolicy))]
    [Example("C:\\PS>{0}", 1)]
    [RelatedLink(typeof(NewPolicyCmdlet))]
    [RelatedLink(typeof(SetPolicyCmdlet))]
    [RelatedLink(typeof(RemovePolicyCmdlet))]
    public class GetPolicyCmdlet : GetPolicyCmdletBase
    {
        /// <summary>
        /// This parameter is optional, so a call without arguments binds the default Name set and
        /// leaves Name null.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] PolicyName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        /// <summary>
        /// InputObject is mandatory in its set but is not taken from the pipeline.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAPolicy[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            WriteObject(EnumPolicies(this, ParameterSetName), true);
        }
    }
}
