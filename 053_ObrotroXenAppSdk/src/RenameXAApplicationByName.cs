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
    /// <para>The <para>RenameXAApplication</para> cmdlet renames the application.</para><para>The BrowserName, DisplayName, and BrowserNameHint are parameters of the application.</para><para></para></para>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RenameXAApplicationByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAApplication>
    {
        /// <summary>
        /// Initializes a new instance of the RenameXAApplication command generator class.
        /// </summary>
        /// <param name="BrowserName">
        /// <para>
        /// <para>One or more identifiers of the published applications to be renamed including BrowserName, DisplayName, and BrowserNameHint.</para></para>
        /// </param>
        public RenameXAApplicationByName(string BrowserName)
        {
            this.BrowserName = BrowserName;
        }


        string _BrowserName;
        /// <summary>
        /// <para>
        /// <para>One or more identifiers of the published applications to be renamed including BrowserName, DisplayName, and BrowserNameHint.</para></para>
        /// </summary>
        public string BrowserName
        {
            get { return _BrowserName; }
            set
            {
                _BrowserName_set = true;
                _BrowserName = value;
            }
        }
        private bool _BrowserName_set;

        string _NewDisplayName;
        /// <summary>
        /// <para>
        /// <para>New display name of the published application.</para></para>
        /// </summary>
        public string NewDisplayName
        {
            get { return _NewDisplayName; }
            set
            {
                _NewDisplayName_set = true;
                _NewDisplayName = value;
            }
        }
        private bool _NewDisplayName_set;

        string _NewBrowserNameHint;
        /// <summary>
        /// <para>
        /// <para>New browser name hint of the published application.</para></para>
        /// </summary>
        public string NewBrowserNameHint
        {
            get { return _NewBrowserNameHint; }
            set
            {
                _NewBrowserNameHint_set = true;
                _NewBrowserNameHint = value;
            }
        }
        private bool _NewBrowserNameHint_set;

        bool? _PassThru;
        /// <summary>
        /// <para>
        /// <para>Return the renamed applications.</para></para>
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
                var command = new Command(@"Rename-XAApplication");

                if (_BrowserName_set)
                {
                    command.Parameters.Add("BrowserName", this.BrowserName);
                }
                if (_NewDisplayName_set)
                {
                    command.Parameters.Add("NewDisplayName", this.NewDisplayName);
                }
                if (_NewBrowserNameHint_set)
                {
                    command.Parameters.Add("NewBrowserNameHint", this.NewBrowserNameHint);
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
