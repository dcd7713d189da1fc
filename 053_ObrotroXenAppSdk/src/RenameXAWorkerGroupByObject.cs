using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RenameXAWorkerGroupByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        XAWorkerGroup _InputObject;
        bool _InputObject_set;
        string _NewName;
        bool _NewName_set;
        bool? _PassThru;
        bool _PassThru_set;
        
        /// <summary>
        /// Constructor for use in InputObject
        /// </summary>
		public RenameXAWorkerGroupByObject(
				XAWorkerGroup InputObject
				, 
				string NewName
                )
        {
            this.InputObject = InputObject;
            this.NewName = NewName;
        }
        
        /// <summary>
        /// Target worker group object
        /// </summary>
        public XAWorkerGroup InputObject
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
        /// New name for the target worker group
        /// </summary>
        public string NewName
        {
            get
            {
                return _NewName;
            }
            set
            {
                _NewName_set = true;
                _NewName = value;
            }
        }
        
        /// <summary>
        /// Show output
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
        
        /// <summary>
        /// Gets the command object
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Rename-XAWorkerGroup");
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }
                if (_NewName_set)
                {
                    command.Parameters.Add("NewName", NewName);
                }
                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Parses results
        /// </summary>
        /// <param name="results">results to parse</param>
        public IEnumerable<XAWorkerGroup> ParseResult(IEnumerable<PSObject> results)
        {
            if ((results != null))
            {
                foreach (PSObject result in results)
                {
                    XAWorkerGroup typedResult = PSObjectHelper.ConvertTo<XAWorkerGroup>(result);
                    if ((typedResult != null))
                    {
                        yield return typedResult;
                    }
                }
            }
        }
    }
}
