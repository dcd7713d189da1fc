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
    /// Moves one or more published applications to the specified folder.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class MoveXAApplicationByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {

        private XAApplication[] _InputObject;
        private bool _InputObject_set = false;
        private string _ToFolderPath;
        private bool _ToFolderPath_set = false;
        private bool? _PassThru;
        private bool _PassThru_set = false;

        public MoveXAApplicationByObject(XAApplication[] InputObject, string ToFolderPath)
        { this.InputObject = InputObject;
        this.ToFolderPath = ToFolderPath;
         }

        /// <summary>
        /// Valid values: None        
        /// 
        /// Specifies one or more applications. You can pipe or pass objects to this parameter.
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
        /// Specifies the full path of a folder. 
        /// </summary>
        public string ToFolderPath
        {
            get
            {
                return _ToFolderPath;
            }
            set
            {
                _ToFolderPath_set = true;
                _ToFolderPath = value;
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
                Command command = new Command("Move-XAApplication");
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }
                if (_ToFolderPath_set)
                {
                    command.Parameters.Add("ToFolderPath", ToFolderPath);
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
