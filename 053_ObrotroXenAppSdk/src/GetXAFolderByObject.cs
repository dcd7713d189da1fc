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
    public class GetXAFolderByObject : CommandGeneratorBase, ICommandGenerator<System.String>
    {

        private System.String[] _FolderPath;
        
        private System.Boolean _FolderPath_set;
        
        private System.Boolean? _Recurse;
        
        private System.Boolean _Recurse_set;

        public System.String[] FolderPath
        {
            get { return this._FolderPath; }
            set
            {
                this._FolderPath_set = true;
                this._FolderPath = value;
            }
        }
        
        public System.Boolean? Recurse
        {
            get { return this._Recurse; }
            set
            {
                this._Recurse_set = true;
                this._Recurse = value;
            }
        }
        
        /// <summary>
        /// Returns the command with current parameters.
        /// </summary>
        public override Command Command 
        { 
            get 
            {
                Command command = new Command(@"Get-XAFolder");
                if (this._FolderPath_set) command.Parameters.Add("FolderPath", this.FolderPath);
                if (this._Recurse_set) command.Parameters.Add("Recurse", this.Recurse);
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
