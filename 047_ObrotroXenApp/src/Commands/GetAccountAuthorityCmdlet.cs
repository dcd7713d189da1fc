/*
 * The parameter setters fill one GetAccountAuthorityParams object directly. Once per pipeline
 * record, it is passed to IAccountTasks.GetAccountAuthority. The returned errors are reported and
 * the authorities are written one by one. Name belongs to both parameter sets but is positional
 * only in the by-name set; ServerName and ComputeHierarchy belong to the server set alone.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets account authorities by name (all of them by default) or those that the servers given
    /// trust.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.AccountAuthority, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAAccountAuthority))]
    [Example("C:\\PS>{0} -ServerName XA-SRV01", 1)]
    [RelatedLink(typeof(GetAccountCmdlet))]
    public class GetAccountAuthorityCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// One object serves every pipeline record. A piped value overwrites only the properties it
        /// binds, so the others keep their earlier values.
        /// </summary>
        private GetAccountAuthorityParams input = new GetAccountAuthorityParams();

        /// <summary>
        /// Two Parameter attributes put Name in both sets: it is positional when names are the
        /// query, and it acts as a filter next to ServerName.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        public string[] Name
        {
            get { return input.Name; }
            set { input.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ServerName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] ServerName
        {
            get { return input.ServerName; }
            set { input.ServerName = value; }
        }

        /// <summary>
        /// Includes the authorities that the trusted ones trust in turn.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName)]
        public SwitchParameter ComputeHierarchy
        {
            get { return input.ComputeHierarchy; }
            set { input.ComputeHierarchy = value; }
        }

        protected override void ProcessRecordInternal()
        {
            // Tells the service which set was bound, since the same params object carries the
            // fields of both.
            input.ParameterSetName = ParameterSetName;
            GetAccountAuthorityResults results = GetService<IAccountTasks>().GetAccountAuthority(input);
            // The result of CheckImaError is not used, so the authorities returned are written
            // even when errors were reported.
            CheckImaError(results.ErrorItems);
            WriteObject(results.AccountAuthorities, true);
        }
    }
}
