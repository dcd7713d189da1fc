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
    /// Gets file types for the specified program location.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAFileTypeByProgramLocation : CommandGeneratorBase, ICommandGenerator<XAFileType>
    {

        private string _ProgramLocation;
        private bool _ProgramLocation_set = false;

        public GetXAFileTypeByProgramLocation(string ProgramLocation)
        { this.ProgramLocation = ProgramLocation;
         }

        /// <summary>
        /// Valid values: Any string           
        /// 
        /// Specifies the full path of an executable. 
        /// </summary>
        public string ProgramLocation
        {
            get
            {
                return _ProgramLocation;
            }
            set
            {
                _ProgramLocation_set = true;
                _ProgramLocation = value;
            }
        }

        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command command = new Command("Get-XAFileType");
                if (_ProgramLocation_set)
                {
                    command.Parameters.Add("ProgramLocation", ProgramLocation);
                }

                AddCommonParameters(command);

                return command;
            }
        }


        public IEnumerable<XAFileType> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAFileType convertedValue = PSObjectHelper.ConvertTo<XAFileType>(result );
                    if (convertedValue != null)
                    {
                        yield return convertedValue;
                    }
                }
            }
        }
    }
}
