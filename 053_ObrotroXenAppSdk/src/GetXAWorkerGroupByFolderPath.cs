using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;
using System.CodeDom.Compiler;

// ReSharper disable RedundantToStringCall
// ReSharper disable SuggestUseVarKeywordEvident
// ReSharper disable RedundantNameQualifier
namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Generates a command that does a query for XAWorkerGroup objects
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]       
    public partial class  GetXAWorkerGroupByFolderPath : CommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        private String[] _FolderPath = null;
        private Boolean _FolderPath_set = false;
   
   
   
        public String[] FolderPath 
        {
            get
            {
                return this._FolderPath;
            }
            set
            {
                _FolderPath_set = true;
                this._FolderPath = value;

            }
        }        
            

        
        /// <summary>
        /// Gets a command object that will execute the configured query.
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Get-XAWorkerGroup"); 
            
                if (_FolderPath_set)
                {
            
                    command.Parameters.Add("FolderPath", FolderPath); 
                } 
                  
                base.AddCommonParameters(command);
                return command;
                
            }

        }
        
        /// <summary>
        /// Translates raw results returned from powershell into objects that are easier to deal with. 
        /// </summary>
        /// <param name="results">The results from executing the command retrieved from the Command property.</param>
        /// <returns>An enumeration of returned objects. </returns>

        public IEnumerable<Obrotro.XenApp.Commands.XAWorkerGroup> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var psObj in results)
                {
                    XAWorkerGroup obj = PSObjectHelper.ConvertTo<XAWorkerGroup>(psObj);
                    if (obj != null)
                        yield return obj;
                }
            }
        }
    }
}
