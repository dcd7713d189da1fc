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
    public class MoveXAApplicationByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {

        private string[] _BrowserName;
        private bool _BrowserName_set = false;
        private string _ToFolderPath;
        private bool _ToFolderPath_set = false;
        private bool? _PassThru;
        private bool _PassThru_set = false;

        public MoveXAApplicationByName(string[] BrowserName, string ToFolderPath)
        { this.BrowserName = BrowserName;
        this.ToFolderPath = ToFolderPath;
         }

        /// <summary>
        /// Valid values: Any string           
        /// 
        /// Specifies the names of one or more applications. If you specify more than one name, separate each name with commas. 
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
                if (_BrowserName_set)
                {
                    command.Parameters.Add("BrowserName", BrowserName);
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
