namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    
    
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class MoveXAFolderByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<System.String>
    {
        
        private System.String[] _FolderPath;
        
        private System.Boolean _FolderPath_set;
        
        private System.String _ToFolderPath;
        
        private System.Boolean _ToFolderPath_set;
        
        private System.Boolean? _PassThru;
        
        private System.Boolean _PassThru_set;
        
        /// <summary>
        /// Constructor to create the command with mandatory parameters.
        /// </summary>
        public MoveXAFolderByName(System.String[] FolderPath, System.String ToFolderPath)
        {
            this.FolderPath = FolderPath;
            this.ToFolderPath = ToFolderPath;
 
        }
        
        public System.String[] FolderPath
        {
            get { return this._FolderPath; }
            set
            {
                this._FolderPath_set = true;
                this._FolderPath = value;
            }
        }
        
        public System.String ToFolderPath
        {
            get { return this._ToFolderPath; }
            set
            {
                this._ToFolderPath_set = true;
                this._ToFolderPath = value;
            }
        }
        
        /// <summary>
        /// Passes the folder to the pipeline. It is not passed by default.
        /// </summary>
        public System.Boolean? PassThru
        {
            get { return this._PassThru; }
            set
            {
                this._PassThru_set = true;
                this._PassThru = value;
            }
        }
        
        /// <summary>
        /// Returns the command with current parameters.
        /// </summary>
        public override Command Command 
        { 
            get 
            {
                Command command = new Command(@"Move-XAFolder");
                if (this._FolderPath_set) command.Parameters.Add("FolderPath", this.FolderPath);
                if (this._ToFolderPath_set) command.Parameters.Add("ToFolderPath", this.ToFolderPath);
                if (this._PassThru_set) command.Parameters.Add("PassThru", this.PassThru);
                this.AddCommonParameters(command);
                return command;
            } 
        }
        
        /// <summary>
        /// Returns strongly typed instance corresponding to results from command being generated.
        /// </summary>
        /// <param name="results">Results from running Command property.</param>
        /// <returns>Strongly typed enumeration of the result instances.</returns>
        public IEnumerable<System.String> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
    			foreach (PSObject result in results)
    			{
    				System.String resultItem = PSObjectHelper.ConvertTo<System.String>(result);
    				if (resultItem != null)
    				{
    					yield return resultItem;
    				}
    			}
    		}
    	}
    }
}
