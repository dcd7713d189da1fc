#pragma warning disable 1591

namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    
    
    /// <summary>
    /// <para>
    /// <para>The <para>RemoveXAApplicationAccount</para> cmdlet removes accounts from a published application.</para></para>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAApplicationAccountByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAApplication>
    {
        /// <summary>
        /// Initializes a new instance of the RemoveXAApplicationAccount command generator class.
        /// </summary>
        /// <param name="BrowserName">
        /// <para>
        /// <para>Specifies one or more unique identifiers to identify a published application.</para></para>
        /// </param>
        /// <param name="Accounts">
        /// <para>
        /// <para>Specifies the accounts to remove.</para><para>Specify accounts in a comma-separated list, in the form <Domain>\<User> or <Domain>\<Group>.</para> <para>This parameter supports globbing.</para></para>
        /// </param>
        public RemoveXAApplicationAccountByName(string[] BrowserName, string[] Accounts)
        {
            this.BrowserName = BrowserName;
            this.Accounts = Accounts;
        }


        string[] _BrowserName;
        /// <summary>
        /// <para>
        /// <para>Specifies one or more unique identifiers to identify a published application.</para></para>
        /// </summary>
        public string[] BrowserName
        {
            get { return _BrowserName; }
            set
            {
                _BrowserName_set = true;
                _BrowserName = value;
            }
        }
        private bool _BrowserName_set;

        string[] _Accounts;
        /// <summary>
        /// <para>
        /// <para>Specifies the accounts to remove.</para><para>Specify accounts in a comma-separated list, in the form <Domain>\<User> or <Domain>\<Group>.</para> <para>This parameter supports globbing.</para></para>
        /// </summary>
        public string[] Accounts
        {
            get { return _Accounts; }
            set
            {
                _Accounts_set = true;
                _Accounts = value;
            }
        }
        private bool _Accounts_set;

        bool? _PassThru;
        /// <summary>
        /// <para>
        /// <para>Return the application objects updated.</para></para>
        /// </summary>
        public bool? PassThru
        {
            get { return _PassThru; }
            set
            {
                _PassThru_set = true;
                _PassThru = value;
            }
        }
        private bool _PassThru_set;

        /// <summary>
        /// <para>
        /// Gets the Command Generator which can be used to create a PSCommand which will invoke the cmdlet with this instance's parameters.
        /// </para>
        /// </summary>
        public override Command Command
        {
            get
            {
                var command = new Command(@"Remove-XAApplicationAccount");

                if (_BrowserName_set)
                {
                    command.Parameters.Add("BrowserName", this.BrowserName);
                }
                if (_Accounts_set)
                {
                    command.Parameters.Add("Accounts", this.Accounts);
                }
                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", this.PassThru);
                }

                AddCommonParameters(command);
                return command;
            }
        }

        /// <summary>
        /// Converts an enumerable set of PSObjects into an enumerable set of return types
        /// </summary>
        /// <param name="results">PSObjects to be converted into the enumerable set of the return type</param>
        /// <returns>An enumerable set of objects which are the conversions of the PSObjects passed in.</returns>
        public System.Collections.Generic.IEnumerable<Obrotro.XenApp.Commands.XAApplication> ParseResult(System.Collections.Generic.IEnumerable<PSObject> results)
        {
            if(results != null)
            {
                foreach(PSObject o in results)
                {
                    Obrotro.XenApp.Commands.XAApplication output0 = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAApplication>(o);
                    if(output0 != null)
                    {
                        yield return output0;
                    }
                }
            }
        }
    }
}

#pragma warning restore 1591
