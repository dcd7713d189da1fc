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
    public partial class  GetXAWorkerGroupByServerName : CommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        private String[] _ServerName = null;
        private Boolean _ServerName_set = false;
        private Nullable<Boolean> _ExplicitOnly = null;
        private Boolean _ExplicitOnly_set = false;
   
   
   
   
        public String[] ServerName 
        {
            get
            {
                return this._ServerName;
            }
            set
            {
                _ServerName_set = true;
                this._ServerName = value;

            }
        }        
            
        public Nullable<Boolean> ExplicitOnly 
        {
            get
            {
                return this._ExplicitOnly;
            }
            set
            {
                _ExplicitOnly_set = true;
                this._ExplicitOnly = value;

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
            
                if (_ServerName_set)
                {
            
                    command.Parameters.Add("ServerName", ServerName); 
                } 
                  
            
                if (_ExplicitOnly_set)
                {
            
                    command.Parameters.Add("ExplicitOnly", ExplicitOnly); 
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
