using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class MoveXAWorkerGroupByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        string[] _WorkerGroupName;
        bool _WorkerGroupName_set;
        string _ToFolderPath;
        bool _ToFolderPath_set;
        bool? _PassThru;
        bool _PassThru_set;
        
        /// <summary>
        /// Constructor for use in Name
        /// </summary>
		public MoveXAWorkerGroupByName(
				string[] WorkerGroupName
                )
        {
            this.WorkerGroupName = WorkerGroupName;
        }
        
        /// <summary>
        /// Name of one or more XAWorkerGroups
        /// </summary>
        public string[] WorkerGroupName
        {
            get
            {
                return _WorkerGroupName;
            }
            set
            {
                _WorkerGroupName_set = true;
                _WorkerGroupName = value;
            }
        }
        
        /// <summary>
        /// Full path to the destination folder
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
                Command command = new Command("Move-XAWorkerGroup");
                if (_WorkerGroupName_set)
                {
                    command.Parameters.Add("WorkerGroupName", WorkerGroupName);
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
