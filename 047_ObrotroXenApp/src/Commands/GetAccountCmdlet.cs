/*
 * The parameter setters fill one GetAccountParams object. An optional PSCredential is converted to
 * the service's credential type. Then one IAccountTasks.GetAccount call is made per pipeline
 * record, and the accounts it returns are written. The three parameter sets choose the search:
 * display names; an account authority with optional type, search path, start point and result cap;
 * or application browser names. Credential belongs to every set.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets accounts by name, from the account authorities given, or the accounts of applications.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.Account, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAAccount))]
    [Example("C:\\PS>{0} OBROTRO\\alice", 1)]
    [RelatedLink(typeof(GetAccountAuthorityCmdlet))]
    [RelatedLink(typeof(AddAppAccountCmdlet))]
    public class GetAccountCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// Shared by all pipeline records, so properties bound on an earlier record stay in place
        /// unless a later one overwrites them.
        /// </summary>
        private GetAccountParams input = new GetAccountParams();

        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [Alias("Name", "Account")]
        public string[] AccountDisplayName
        {
            get { return input.DisplayName; }
            set { input.DisplayName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.AccountAuthority, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] AccountAuthority
        {
            get { return input.AccountAuthority; }
            set { input.AccountAuthority = value; }
        }

        /// <summary>
        /// Nullable, so leaving it out sends null rather than the enum's default value.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.AccountAuthority)]
        public AccountTypes? AccountType
        {
            get { return input.AccountType; }
            set { input.AccountType = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.AccountAuthority)]
        [ValidateNotNullOrEmpty]
        public string SearchPath
        {
            get { return input.SearchPath; }
            set { input.SearchPath = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.AccountAuthority)]
        [ValidateNotNullOrEmpty]
        public string StartAt
        {
            get { return input.StartAt; }
            set { input.StartAt = value; }
        }

        /// <summary>
        /// Nullable: when it is not given, the service receives null rather than zero.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.AccountAuthority)]
        public int? MaximumResults
        {
            get { return input.MaximumResults; }
            set { input.MaximumResults = value; }
        }

        /// <summary>
        /// Selects the accounts assigned to the named applications instead of a directory search.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ApplicationName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] BrowserName
        {
            get { return input.BrowserName; }
            set { input.BrowserName = value; }
        }

        /// <summary>
        /// The account used to read the directory.
        /// </summary>
        [Parameter]
        [Credential]
        public PSCredential Credential { get; set; }

        protected override void ProcessRecordInternal()
        {
            input.ParameterSetName = ParameterSetName;
            // When Credential is null, input.Credential is not touched and keeps the params
            // object's own value.
            if (Credential != null)
            {
                // The conversion runs on every record, because ProcessRecordInternal repeats it
                // whenever Credential is set.
                input.Credential = DataConverter.ToObrotroCredential(Credential);
            }
            GetAccountResults results = GetService<IAccountTasks>().GetAccount(input);
            // The result of CheckImaError is not used; the returned accounts are written even when
            // errors were reported.
            CheckImaError(results.ErrorItems);
            WriteObject(results.Accounts, true);
        }
    }
}
