using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Generated from Obrotro.XenApp.Commands.dll-Help.xml
    /// Removes the specified servers from a published application.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAApplicationServerByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {

        private string[] _BrowserName;
        private bool _BrowserName_set = false;
        private string[] _ServerNames;
        private bool _ServerNames_set = false;
        private bool? _PassThru;
        private bool _PassThru_set = false;

        public RemoveXAApplicationServerByName(string[] BrowserName, string[] ServerNames)
        { this.BrowserName = BrowserName;
        this.ServerNames = ServerNames;
         }

        /// <summary>
        /// Valid values: Any string           
        /// 
        /// Specifies the name of an application or applications.
        /// </summary>
        public string[] BrowserName
        {
            get
            {
                return _BrowserName;
            }
            set
            {
                _BrowserName_set = true;
                _BrowserName = value;
            }
        }

        /// <summary>
        /// Valid values: Any string           
        /// 
        /// Specifies the names of one or more servers. If more than one name is specified, separate the names with commas.
        /// </summary>
        public string[] ServerNames
        {
            get
            {
                return _ServerNames;
            }
            set
            {
                _ServerNames_set = true;
                _ServerNames = value;
            }
        }

        /// <summary>
        /// Valid values: $True, $False
        /// 
        /// If $True, passes an object representing the applications. By default, this cmdlet does not pass an object down the pipeline.
        /// </summary>
        public bool? PassThru
        {
            get
            {
                return _PassThru;
            }
            set
            {
                _PassThru_set = true;
                _PassThru = value;
            }
        }

        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command command = new Command("Remove-XAApplicationServer");
                if (_BrowserName_set)
                {
                    command.Parameters.Add("BrowserName", BrowserName);
                }
                if (_ServerNames_set)
                {
                    command.Parameters.Add("ServerNames", ServerNames);
                }
                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);
                }

                AddCommonParameters(command);

                return command;
            }
        }


        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAApplication convertedValue = PSObjectHelper.ConvertTo<XAApplication>(result );
                    if (convertedValue != null)
                    {
                        yield return convertedValue;
                    }
                }
            }
        }
    }
}
