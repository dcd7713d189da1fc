using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class CopyXAWorkerGroupByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        #region ICommandGenerator Members
        
        private string[] _WorkerGroupName;
        private bool _WorkerGroupName_set;
        public string[] WorkerGroupName
        {
            get { return _WorkerGroupName; }
            
            set {_WorkerGroupName_set = true; _WorkerGroupName = value; }
        }
        
        private string _FolderPath;
        private bool _FolderPath_set;
        public string FolderPath
        {
            get { return _FolderPath; }
            
            set {_FolderPath_set = true; _FolderPath = value; }
        }
        
        /// <summary>
        /// Gets the command with parameters initialized.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get 
            {
                var command = new System.Management.Automation.Runspaces.Command("Copy-XAWorkerGroup");
                
                if (_WorkerGroupName_set) {
                    command.Parameters.Add("WorkerGroupName", WorkerGroupName);
                }
                
                if (_FolderPath_set) {
                    command.Parameters.Add("FolderPath", FolderPath);
                }
                
                this.AddCommonParameters(command);
                return command; 
            }
        }
        
        public IEnumerable<XAWorkerGroup> ParseResult(IEnumerable<PSObject> results)
        {
            if (null != results)
            {
                foreach (var result in results)
                {
                    var converted = PSObjectHelper.ConvertTo<XAWorkerGroup>(result);
                    if (null != converted)
                    {
                        yield return converted;
                    }
                }
            }
        }
        
        public CopyXAWorkerGroupByName(string[] WorkerGroupName)
        {
            this.WorkerGroupName = WorkerGroupName;
        }
        
        #endregion
    }
}
