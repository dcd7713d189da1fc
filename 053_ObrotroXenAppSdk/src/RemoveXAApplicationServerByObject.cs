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
    public class RemoveXAApplicationServerByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {

        private XAApplication[] _InputObject;
        private bool _InputObject_set = false;
        private string[] _ServerNames;
        private bool _ServerNames_set = false;
        private bool? _PassThru;
        private bool _PassThru_set = false;

        public RemoveXAApplicationServerByObject(XAApplication[] InputObject, string[] ServerNames)
        { this.InputObject = InputObject;
        this.ServerNames = ServerNames;
         }

        /// <summary>
        /// Valid values: None        
        /// 
        /// Specifies the objects to remove. You can pipe or pass objects to this parameter.
        /// </summary>
        public XAApplication[] InputObject
        {
            get
            {
                return _InputObject;
            }
            set
            {
                _InputObject_set = true;
                _InputObject = value;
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
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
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
